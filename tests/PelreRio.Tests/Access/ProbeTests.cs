using System;
using PelreRio.Tests.Support;
using Xamarin.Essentials;
using Xunit;
using Xunit.Abstractions;

namespace PelreRio.Tests.Access
{
    public class ProbeTests
    {
        private readonly ITestOutputHelper _out;
        public ProbeTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Probe()
        {
            var user = ApiServer.CreateUser("probe" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com");
            var t0 = DateTime.Now;
            using var s = AppSession.Start(() =>
            {
                Preferences.Set("IsFirstUse", false);
                Preferences.Set("IsLoggedIn", true);
                Preferences.Set("UserId", user.Id);
            });
            _out.WriteLine((DateTime.Now - t0).ToString());
            _out.WriteLine(s.Do("show"));
        }
    }
}
