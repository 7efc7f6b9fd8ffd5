// Stand-in for the networking library (Mirror): only what the plugin calls.
namespace Mirror
{
    public class NetworkConnection
    {
        public NetworkIdentity identity;
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public string address;

        public NetworkConnectionToClient(string address)
        {
            this.address = address;
            // The identity is set at construction here; in Mirror it stays null until a player is
            // added for the connection.
            identity = new NetworkIdentity { connectionToClient = this };
        }
    }

    public class NetworkIdentity
    {
        public NetworkConnectionToClient connectionToClient;
    }
}

namespace Mirror.RemoteCalls
{
    internal class Empty { }
}
