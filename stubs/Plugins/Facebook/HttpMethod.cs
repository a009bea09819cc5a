// Stands in for the Facebook SDK's Facebook.Unity.HttpMethod (the graph-call verbs).
namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST, DELETE }
}
