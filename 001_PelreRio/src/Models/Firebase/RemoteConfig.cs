/*
 * Version check settings: a requested version string plus two flags.
 */
namespace PelreRio.Models.Firebase
{
    public class RemoteConfig
    {
        public string RequestedVersion { get; set; }
        
        public bool ForceUpdate { get; set; }

        public bool ShowNewVersion { get; set; }

    }
}
