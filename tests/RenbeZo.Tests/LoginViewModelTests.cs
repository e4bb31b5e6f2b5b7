using System;
using System.Collections.Generic;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// Log in, choose a term and load its data, as the login screen and the term picker run them.
    /// </summary>
    [Collection("server")]
    public class LoginViewModelTests
    {
        private readonly ServerFixture server;

        public LoginViewModelTests(ServerFixture server)
        {
            this.server = server;
            global::CommonConst.Url = server.Url;
            global::CommonConst.Version = "V1.0";
            TestDatabase.Open();
        }

        private static LoginViewModel LogIn(string name, string password)
        {
            // The locator registers the services as the program does.
            LoginViewModel vm = new ViewModelLocator().Login;
            vm.ViewObject.LoginResult = string.Empty;
            vm.Login(name, password, false);
            for (int i = 0; i < 200 && vm.ViewObject.LoginResult == string.Empty; i++)
                Thread.Sleep(50);
            return vm;
        }

        [Fact]
        public void LogInRightWrongAndEmpty()
        {
            global::CommonConst.UserId = string.Empty;
            Assert.Equal("Red", LogIn("jw1", "bad").ViewObject.LoginResultColor);
            Assert.Equal(string.Empty, global::CommonConst.UserId);

            Assert.Equal("Red", LogIn("", "123456").ViewObject.LoginResultColor);

            LoginViewModel vm = LogIn("jw1", "123456");
            Assert.Equal("Green", vm.ViewObject.LoginResultColor);
            Assert.Equal("u1", global::CommonConst.UserId);
        }

        [Fact]
        public void SavingAReachableAddressAfterAFirstRunEnablesLogin()
        {
            new ViewModelLocator();
            // A first run's login view: with no address the login-time check failed, so 登录 is disabled.
            var vm = new LoginViewModel(SimpleIoc.Default.GetInstance<ILoginService>(), SimpleIoc.Default.GetInstance<ILoginInfoService>());
            // App hands DetectionUpdate to UpdateHelper, which Mono can't load; a login-time check answers as it does
            // against the stand-in (null: passed).
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.DetectionUpdate, isLogin =>
            {
                if (isLogin)
                    Messenger.Default.Send((string)null, MessengerTokenEnum.DORMERIX_UpdateLoginButton);
            });
            try
            {
                Assert.False(vm.ViewObject.CanLogin);
                vm.ViewObject.ServiceUrl = server.Url;
                vm.ViewObject.SaveCommand.Execute(null);
                Assert.True(vm.ViewObject.CanLogin);
            }
            finally
            {
                Messenger.Default.Unregister(this);
                vm.Cleanup();
            }
        }

        [Fact]
        public void ExternalStartWithAWrongPasswordShowsTheLoginForm()
        {
            LoginViewModel vm = new ViewModelLocator().Login;
            vm.ViewObject.LoginResult = string.Empty;
            var shown = new ManualResetEventSlim();
            Messenger.Default.Register<bool>(this, "ShowLoginView", b => shown.Set());
            // As App.OnStartup reads "jw1,bad,url,version".
            global::CommonConst.IsExternalStartEXE = true;
            global::CommonConst.ExternalLoginName = "jw1";
            global::CommonConst.ExternalLoginPassWord = "bad";
            try
            {
                // The login-time check passes and the hidden login view logs in with the given account.
                Messenger.Default.Send((string)null, MessengerTokenEnum.DORMERIX_UpdateLoginButton);
                Assert.True(shown.Wait(TimeSpan.FromSeconds(10)));
                Assert.NotEqual(string.Empty, vm.ViewObject.LoginResult);
                Assert.Equal("Red", vm.ViewObject.LoginResultColor);
                Assert.True(vm.ViewObject.IsShowLogin);
            }
            finally
            {
                global::CommonConst.IsExternalStartEXE = false;
                Messenger.Default.Unregister(this);
            }
        }

        /// <summary>
        /// The login-time check's answers: a failing one disables 登录 (label 登  录) and shows the hidden view of an
        /// external start with the reason; a passing one enables it and clears the reason.
        /// </summary>
        [Fact]
        public void FailingCheckDisablesLoginAndEndsAnExternalStartAndAPassingOneClearsTheReason()
        {
            new ViewModelLocator();
            var vm = new LoginViewModel(SimpleIoc.Default.GetInstance<ILoginService>(), SimpleIoc.Default.GetInstance<ILoginInfoService>());
            bool shown = false;
            Messenger.Default.Register<bool>(this, "ShowLoginView", b => shown = true);
            try
            {
                Messenger.Default.Send((string)null, MessengerTokenEnum.DORMERIX_UpdateLoginButton);
                Assert.True(vm.ViewObject.CanLogin);

                global::CommonConst.IsExternalStartEXE = true;
                Messenger.Default.Send("无法连接升级服务", MessengerTokenEnum.DORMERIX_UpdateLoginButton);
                Assert.False(vm.ViewObject.CanLogin);
                Assert.Equal("登  录", vm.ViewObject.LoginText);
                Assert.Equal("无法连接升级服务", vm.ViewObject.LoginResult);
                Assert.True(shown);
                Assert.False(global::CommonConst.IsExternalStartEXE);

                Messenger.Default.Send((string)null, MessengerTokenEnum.DORMERIX_UpdateLoginButton);
                Assert.True(vm.ViewObject.CanLogin);
                Assert.Equal(string.Empty, vm.ViewObject.LoginResult);
            }
            finally
            {
                global::CommonConst.IsExternalStartEXE = false;
                Messenger.Default.Unregister(this);
                vm.Cleanup();
            }
        }

        [Fact]
        public void TermDataLoadsIntoTheLocalDatabase()
        {
            LogIn("jw1", "123456");
            var service = new LoadDataService();
            Assert.Contains(service.SearchTerms(), t => t.M_ID == "term1");

            var steps = new List<int>();
            global::CommonConst.TermId = "term1";
            service.DownLoadData("term1", global::CommonConst.UserId, (step, ok) => { if (ok) steps.Add(step); });
            Assert.Equal(new[] { 0, 1, 2, 3 }, steps);
            foreach (string table in new[] { "PLATFORM_SYS_ORG", "PLATFORM_SYS_USER", "PK_TEACH_CLASS", "PK_SUBSECTION" })
                Assert.NotEqual(0L, Convert.ToInt64(SQLiteDBHelper.Instance.ExecuteScalar("select count(*) from " + table)));

            // The login record saved for this client is the one the login-elsewhere check finds.
            service.SaveLoginResult(global::CommonConst.UserId, "term1");
            Assert.False(service.CheckUserLogin());
        }
    }
}
