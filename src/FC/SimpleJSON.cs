namespace FC.SimpleJSON
{
    /// <summary>
    /// A JSON value as text. Migrations imports this namespace; nothing in it is called yet.
    /// </summary>
    public class JSONNode
    {
        public string Value;
    }
}
