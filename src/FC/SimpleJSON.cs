// The namespace Migrations imports (using FC.SimpleJSON); nothing in it is called.
namespace FC.SimpleJSON
{
}
