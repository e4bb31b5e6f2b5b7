/*
 * A static constructor registers the login services and LoginViewModel with SimpleIoc once, and
 * the Login property resolves the view model from it.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using V8PKLoginTool.IServices;
using V8PKLoginTool.Services;

namespace V8PKLoginTool.ViewModel
{
    /// <summary>
    /// 登录工具的服务与视图模型
    /// </summary>
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // ServiceLocator.Current only works after this provider is set.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<ILoginService, LoginService>();
            SimpleIoc.Default.Register<ILoginInfoService, LoginInfoService>();

            SimpleIoc.Default.Register<LoginViewModel>();
        }

        public LoginViewModel Login
        {
            get
            {
                // With no key, SimpleIoc returns the same cached instance on every call.
                return ServiceLocator.Current.GetInstance<LoginViewModel>();
            }
        }
    }
}
