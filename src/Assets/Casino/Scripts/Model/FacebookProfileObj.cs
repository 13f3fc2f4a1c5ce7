namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// The Facebook profile as the Graph API answers it; only the name is read.
    /// </summary>
    public class FacebookProfileObj
    {
        public string Name { get; set; }
    }
}
