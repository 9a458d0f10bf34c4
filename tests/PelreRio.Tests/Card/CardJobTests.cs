using System.Linq;
using PelreRio.Tests.Support;
using Xunit;
using Xunit.Abstractions;

namespace PelreRio.Tests.Card
{
    public class CardJobTests
    {
        private readonly ITestOutputHelper _out;

        public CardJobTests(ITestOutputHelper output)
        {
            _out = output;
        }

        [Fact]
        public void Job27_RequestVirtualCard_WithPromotionalCode()
        {
            var user = CardApp.ApprovedUser();
            using var app = CardApp.SignedIn(user);
            _out.WriteLine(app.Do("show"));
            _out.WriteLine(app.Do("tap Card"));
            _out.WriteLine(app.Do("tap Reques virtual card"));
            _out.WriteLine(app.Do("tap btnYes"));
            _out.WriteLine(app.Do("tap btnYes"));
            _out.WriteLine(app.Do("type promotionalCodeEntry NOPE"));
            _out.WriteLine(app.Do("tap Validate"));
            _out.WriteLine(app.Do("type promotionalCodeEntry RIO2024"));
            _out.WriteLine(app.Do("tap Validate"));
        }
    }
}
