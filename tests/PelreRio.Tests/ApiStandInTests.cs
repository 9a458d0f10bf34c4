/*
 * Drives the app's own services, resolved from TypeLocator, against users created on ApiServer,
 * checking a transfer and a failed login end to end.
 */
using System.Linq;
using System.Threading.Tasks;
using PelreRio.Exceptions;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.Tests.Support;
using Xunit;

namespace PelreRio.Tests
{
    /// <summary>
    /// The app's own services, as TypeLocator builds them, against the API stand-in.
    /// </summary>
    public class ApiStandInTests
    {
        public ApiStandInTests()
        {
            // Url is read only for its effect, and before TypeLocator.Start, so whatever ApiServer
            // sets up on that read is ready when the services are built.
            _ = ApiServer.Url;
            TypeLocator.Start();
        }

        [Fact]
        public async Task MoneySentByOneUserReachesTheOthersBalance()
        {
            var sender = ApiServer.CreateUser("sender@pelrerio.test", approved: true);
            var receiver = ApiServer.CreateUser("receiver@pelrerio.test", approved: true);
            sender.Usd = 500;

            var auth = TypeLocator.Resolve<IAuthenticationService>();
            await auth.LoginAsync(new SignIn { Email = sender.Email, Password = "Secret123" });
            // The id is read from the settings after LoginAsync, since the transfer and balance
            // calls below are given the signed-in user's id from there.
            var senderId = TypeLocator.Resolve<IAppSettings>().UserId;

            await TypeLocator.Resolve<ITransactionService>().SendMoneyAsync(senderId,
                new SendMoneyRequest { ContactIdTo = receiver.Id.ToString(), Amount = 100, Concept = "Lunch" });

            var balances = TypeLocator.Resolve<IBalanceService>();
            var senderUsd = (await balances.GetBalanceAsync(senderId)).Single(b => b.Name == "USD").Balance;
            var receiverUsd = (await balances.GetBalanceAsync(receiver.Id.ToString())).Single(b => b.Name == "USD").Balance;
            // 500 less the 100 sent. The receiver's side is only bounded, because what it gets may
            // be less than the amount sent.
            Assert.Equal(400, senderUsd);
            Assert.InRange(receiverUsd.Value, 1, 100);
        }

        [Fact]
        public async Task LoginWithAWrongPasswordFailsWithTheStandInsMessage()
        {
            var user = ApiServer.CreateUser("wrong.password@pelrerio.test");

            var ex = await Assert.ThrowsAsync<NotFoundException>(() =>
                TypeLocator.Resolve<IAuthenticationService>().LoginAsync(new SignIn { Email = user.Email, Password = "Wrong1234" }));
            Assert.Equal("El e-mail o la contraseña son incorrectos", ex.Message);
        }
    }
}
