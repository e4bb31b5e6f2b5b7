using GalaSoft.MvvmLight.Ioc;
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
            if (!SimpleIoc.Default.IsRegistered<ILoginInfoService>())
            {
                SimpleIoc.Default.Register<ILoginInfoService, LoginInfoService>();
            }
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
            Assert.Equal("jw1,123456," + server.Url + ",8.0.1", vm.LoginRenbeZo());
        }

        [Fact]
        public void NoHandOverWhenTheLoginFailsOrTheServerIsDown()
        {
            var vm = new ViewModelLocator().Login;
            vm.UserLoginObject.LoginUser.LoginName = "jw1";
            vm.UserLoginObject.LoginUser.LoginPass = "bad";
            Assert.Null(vm.LoginRenbeZo());
            Assert.Equal("Red", vm.UserLoginObject.LoginResultColor);

            vm.UserLoginObject.LoginUser.LoginPass = "123456";
            CommonHelper.CommonConst.Url = "http://127.0.0.1:1";
            Assert.Null(vm.LoginRenbeZo());
            Assert.Equal("登录失败，请检查服务地址", vm.UserLoginObject.LoginResult);
        }
    }
}
