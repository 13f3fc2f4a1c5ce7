namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// The HTTP gateway's answer: the game server to open the socket to.
    /// </summary>
    public class GatewayData
    {
        public string host { get; set; }
        public int port { get; set; }
    }
}
