// The namespace AnalyticsService imports (using FC.Extensions). Nothing in src uses a member of
// it: the string helpers the game calls are in the global StringExtensions.
namespace FC.Extensions
{
}
