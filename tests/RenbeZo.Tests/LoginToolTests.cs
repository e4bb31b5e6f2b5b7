/*
 * Exercises the login tool's LoginService and login view models against the server fixture: saving
 * and reading back a tested address, the comma-joined string LoginRenbeZo hands over, a null
 * hand-over on failure, and an external start after an auto login. The constructor points
 * CommonConst.Url at the fixture before each test and registers ILoginInfoService in the static
 * SimpleIoc container only when it is missing. Tests that change static flags reset them in
 * finally blocks.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models.Enums;
using V8PKLoginTool.IServices;
using V8PKLoginTool.Services;
using V8PKLoginTool.ViewModel;
using Xunit;

namespace RenbeZo.Tests
{
    [Collection("server")]
    public class LoginToolTests
    {
        private readonly ServerFixture server;

        public LoginToolTests(ServerFixture server)
        {
            this.server = server;
            // The container is static and outlives each test instance, so the registration is made
            // only once.
            if (!SimpleIoc.Default.IsRegistered<ILoginInfoService>())
            {
                SimpleIoc.Default.Register<ILoginInfoService, LoginInfoService>();
            }
            // Reset before each test because one test points the URL at an address that cannot be
            // reached.
            CommonHelper.CommonConst.Url = server.Url;
        }

        [Fact]
        public void TestedServerAddressIsSavedAndReadBack()
        {
            var service = new LoginService();
            Assert.True(service.CheckLogin(server.Url));
            Assert.True(service.SaveService(server.Url));
            Assert.Equal(server.Url, service.SearchLastService());
        }

        [Fact]
        public void ALoginHandsNamePasswordUrlAndVersionToRenbeZo()
        {
            var vm = new ViewModelLocator().Login;
            vm.UserLoginObject.LoginUser.LoginName = "jw1";
            vm.UserLoginObject.LoginUser.LoginPass = "123456";
            CommonHelper.CommonConst.ShowVersion = "8.0.1";
            // The hand-over is name, password, URL and version joined by commas.
            Assert.Equal("jw1,123456," + server.Url + ",8.0.1", vm.LoginRenbeZo());
        }

        [Fact]
        public void NoHandOverWhenTheLoginFailsOrTheServerIsDown()
        {
            var vm = new ViewModelLocator().Login;
            vm.UserLoginObject.LoginUser.LoginName = "jw1";
            vm.UserLoginObject.LoginUser.LoginPass = "bad";
            // A wrong password gives no hand-over and colours the result red.
            Assert.Null(vm.LoginRenbeZo());
            Assert.Equal("Red", vm.UserLoginObject.LoginResultColor);

            vm.UserLoginObject.LoginUser.LoginPass = "123456";
            // Loopback port 1 cannot be reached, so the correct password still fails with the
            // address message.
            CommonHelper.CommonConst.Url = "http://127.0.0.1:1";
            Assert.Null(vm.LoginRenbeZo());
            Assert.Equal("登录失败，请检查服务地址", vm.UserLoginObject.LoginResult);
        }

        /// <summary>
        /// 注销 in RenbeZo starts the tool with False (App.OnStartup: an external start, ExternalSelectedType false)
        /// after jw1 logged in with 自动登录 ticked: the tool shows jw1, unticked, and doesn't log in when its
        /// login-time check passes. A failing check then disables 登录 with the label the window starts with.
        /// </summary>
        [Fact]
        public void StartedWithFalseAfterAnAutoLoginTheToolShowsTheLastUserWithoutLoggingIn()
        {
            // A first login with 自动登录 ticked saves jw1 as the last user; Cleanup then drops this
            // view model's messenger registrations so only the second one answers the messages
            // below.
            var ticked = new LoginViewModel(new LoginService(), new LoginInfoService());
            ticked.UserLoginObject.LoginUser.LoginName = "jw1";
            ticked.UserLoginObject.LoginUser.LoginPass = "123456";
            ticked.UserLoginObject.LoginUser.IsAutoLogin = true;
            Assert.NotNull(ticked.LoginRenbeZo());
            ticked.Cleanup();

            CommonHelper.CommonConst.IsExternalStartEXE = true;
            CommonHelper.CommonConst.ExternalSelectedType = false;
            var vm = new LoginViewModel(new LoginService(), new LoginInfoService());
            try
            {
                // InitCommand reads the saved login into the form.
                vm.UserLoginObject.InitCommand.Execute(null);
                Assert.Equal("jw1", vm.UserLoginObject.LoginUser.LoginName);
                Assert.False(vm.UserLoginObject.LoginUser.IsAutoLogin);
                // A null message is a passing check: 登录 is enabled and no loading is shown.
                Messenger.Default.Send((string)null, MessengerTokenEnum.DORMERIX_UpdateLoginButton);
                Assert.True(vm.UserLoginObject.CanLogin);
                Assert.False(vm.UserLoginObject.IsShowLoading);

                // Any text is a failing check, which disables 登录 and resets its label.
                Messenger.Default.Send("请升级后登录", MessengerTokenEnum.DORMERIX_UpdateLoginButton);
                Assert.False(vm.UserLoginObject.CanLogin);
                Assert.Equal("登  录", vm.UserLoginObject.LoginText);
            }
            finally
            {
                // Both the flag and the view model's registrations are reset even when an
                // assertion fails.
                CommonHelper.CommonConst.IsExternalStartEXE = false;
                vm.Cleanup();
            }
        }
    }
}
