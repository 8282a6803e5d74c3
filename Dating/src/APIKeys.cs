/*
 * Static read-only strings holding a Cosmos endpoint URL and auth key.
 */
namespace Dating
{
    public class APIKeys
    {
        public static readonly string CosmosEndpointUrl = "";
        public static readonly string CosmosAuthKey = "";
    }
}
