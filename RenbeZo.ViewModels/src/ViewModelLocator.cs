/*
 * Sets up the MVVM Light container and exposes the application's view models as properties for
 * bindings. The static constructor runs once, before the first locator instance or static member
 * is used. It points ServiceLocator at SimpleIoc.Default, maps each service interface to an
 * implementation and registers the view models by type. Each property then resolves from that
 * container, so view models receive their services through their constructors and repeated reads
 * return the cached instance.
 */
using RenbeZo.IServices;
using RenbeZo.Services;
using CommonHelper;
using RenbeZo.Dao;
using CommonServiceLocator;

using GalaSoft.MvvmLight.Ioc;

namespace RenbeZo.ViewModels
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Registration only records types. SimpleIoc builds an instance on first request and fills
        /// its constructor parameters from registered types, so the order of these calls does not
        /// affect resolution.
        /// </summary>
        static ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Each interface maps to exactly one implementation, whose default instance is shared
            // by every view model that takes it in its constructor.
            SimpleIoc.Default.Register<IManualScheduleService, ManualScheduleService>();
            SimpleIoc.Default.Register<ILoginService, LoginService>();
            SimpleIoc.Default.Register<ILoadDataService, LoadDataService>();
            SimpleIoc.Default.Register<IAutoCyclePlanService, AutoCyclePlanService>();
            SimpleIoc.Default.Register<IShellService, ShellService>();
            SimpleIoc.Default.Register<IUploadSchoolService, UploadSchoolService>();
            SimpleIoc.Default.Register<IPkConditionService, PkConditionService>();
            SimpleIoc.Default.Register<IUpResourcesService, UpResourcesService>();
            SimpleIoc.Default.Register<ILockService, LockService>();
            SimpleIoc.Default.Register<ILoginInfoService, XmlLoginInfoService>();

            // Registered by concrete type; their constructor parameters are filled from the
            // interface mappings above.
            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<LoadDataViewModel>();
            SimpleIoc.Default.Register<AutoCyclePlanViewModel>();
            SimpleIoc.Default.Register<ShellViewModel>();
            SimpleIoc.Default.Register<UploadSchoolViewModel>();
            SimpleIoc.Default.Register<UpResourcesViewModel>();
            SimpleIoc.Default.Register<PkConditionViewModel>();
            SimpleIoc.Default.Register<BatchLockSchoolViewModel>();
            SimpleIoc.Default.Register<LockResultViewModel>();
            SimpleIoc.Default.Register<SelectTermViewModel>();
            SimpleIoc.Default.Register<SyncConflictListViewModel>();
            SimpleIoc.Default.Register<UploadConflictListViewModel>();
        }
        /// <summary>
        /// Keyed lookup. The first read for a key creates a MainViewModel and caches it under that
        /// key. The four level properties therefore each hold their own instance, separate from
        /// each other and from any unkeyed MainViewModel.
        /// </summary>
        public MainViewModel ClassLevel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>("班级");
            }
        }
        public MainViewModel ClassRoomLevel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>("教室");
            }
        }
        public MainViewModel TeacherLevel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>("教师");
            }
        }
        public MainViewModel CourseLevel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>("课程");
            }
        }
        /// <summary>
        /// Unkeyed lookup returns the container's single default instance, created on the first
        /// read and returned again on every later read.
        /// </summary>
        public LoginViewModel Login
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LoginViewModel>();
            }
        }
        public SelectTermViewModel SelectTerm
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SelectTermViewModel>();
            }
        }
        public LoadDataViewModel LoadData
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LoadDataViewModel>();
            }
        }
        public AutoCyclePlanViewModel AutoCyclePlan
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AutoCyclePlanViewModel>();
            }
        }
        public ShellViewModel Shell
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ShellViewModel>();
            }
        }
        public UploadSchoolViewModel UploadSchool
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UploadSchoolViewModel>();
            }
        }
        public UpResourcesViewModel UpResources
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UpResourcesViewModel>();
            }
        }
        public PkConditionViewModel PkCondition
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PkConditionViewModel>();
            }
        }
        public BatchLockSchoolViewModel BatchLock
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BatchLockSchoolViewModel>();
            }
        }
        public LockResultViewModel LockResult
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LockResultViewModel>();
            }
        }
        /// <summary>
        /// Like the other unkeyed properties, every read returns the same instance, so its state
        /// carries over between views bound to it.
        /// </summary>
        public UploadConflictListViewModel UploadConflictList
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UploadConflictListViewModel>();
            }
        }
        public SyncConflictListViewModel SyncConflictList
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SyncConflictListViewModel>();
            }
        }
        public static void Cleanup()
        {
        }
    }
}
