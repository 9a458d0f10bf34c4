namespace PelreRio.Interactions
{
    /// <summary>
    /// Raised to a page when a PIN was wrong; Logout tells it the session was closed.
    /// </summary>
    public class WrongPinAction
    {
        public bool Logout { get; set; }
    }
}
