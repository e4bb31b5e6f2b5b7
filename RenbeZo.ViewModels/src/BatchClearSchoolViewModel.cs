/*
 * Backs the batch clear screen, which shows four tree views (class, teacher, classroom, course),
 * each a BatchClearSchoolObject sharing the one clear service. InitCommand loads the service data
 * on a background task and then loads the class level on the UI thread, with IsDection true
 * meanwhile. Switching levels loads only the chosen object, and after a confirmed clear-all the
 * current level is loaded again. Cleanup releases the four objects before the service's data.
 */
using GalaSoft.MvvmLight;
using RenbeZo.IServices;
using System.Windows.Input;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using System.Threading.Tasks;
using RenbeZo.ViewModels.ViewObject;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace RenbeZo.ViewModels
{
    public class BatchClearSchoolViewModel : ViewModelBase
    {
        #region Fields
        private BatchClearSchoolObject classObject;
        private BatchClearSchoolObject teacherObject;
        private BatchClearSchoolObject classRoomObject;
        private BatchClearSchoolObject courseObject;

        private readonly IClearSchoolService service;
        /// <summary>
        /// True while ViewLoad's background load runs.
        /// </summary>
        private bool isDection;
        #endregion

        #region Properties
        /// <summary>
        /// 数据加载状态
        /// </summary>
        public bool IsDection
        {
            get { return isDection; }
            set
            {
                if (isDection == value) return;
                isDection = value;
                RaisePropertyChanged("IsDection");
            }
        }
        public BatchClearSchoolObject ClassObject
        {
            get { return classObject; }
            set
            {
                if (classObject == value) return;
                classObject = value;
                RaisePropertyChanged("ClassObject");
            }
        }

        public BatchClearSchoolObject TeacherObject
        {
            get { return teacherObject; }
            set
            {
                if (teacherObject == value) return;
                teacherObject = value;
                RaisePropertyChanged("TeacherObject");
            }
        }

        public BatchClearSchoolObject ClassRoomObject
        {
            get { return classRoomObject; }
            set
            {
                if (classRoomObject == value) return;
                classRoomObject = value;
                RaisePropertyChanged("ClassRoomObject");
            }
        }

        public BatchClearSchoolObject CourseObject
        {
            get { return courseObject; }
            set
            {
                if (courseObject == value) return;
                courseObject = value;
                RaisePropertyChanged("CourseObject");
            }
        }

        /// <summary>
        /// 加载视图方法
        /// </summary>
        public RelayCommand InitCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 解锁命令
        /// </summary>
        public ICommand JumpUnlockCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 批量清除课表
        /// </summary>
        public ICommand BatchClearSchoolCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 切换层次方法
        /// </summary>
        public ICommand EnumLevelChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Index of the level last selected, used to reload it after a clear-all; it is 0 until a
        /// level is chosen.
        /// </summary>
        private int curLevel;
        #endregion

        #region Constructors
        public BatchClearSchoolViewModel(IClearSchoolService service)
        {
            this.service = service;
            classObject = new BatchClearSchoolObject(TreeItemType.班级, service);
            teacherObject = new BatchClearSchoolObject(TreeItemType.教师, service);
            courseObject = new BatchClearSchoolObject(TreeItemType.课程, service);
            classRoomObject = new BatchClearSchoolObject(TreeItemType.教室, service);
            RegisterEvent();
        }
        #endregion

        #region Method
        /// <summary>
        /// Indexes map 0 to class, 1 to teacher, 2 to classroom and 3 to course, which differs from
        /// the field order; any other value is stored but loads nothing.
        /// </summary>
        private void EnumLevelChanged(int obj)
        {
            curLevel = obj;
            switch (obj)
            {
                case 0:
                    {
                        classObject.Load();
                        break;
                    }
                case 1:
                    {
                        teacherObject.Load();
                        break;
                    }
                case 2:
                    {
                        classRoomObject.Load();
                        break;
                    }
                case 3:
                    {
                        courseObject.Load();
                        break;
                    }
            }
        }
        private void RegisterEvent()
        {
            EnumLevelChangedCommand = new RelayCommand<int>(EnumLevelChanged);
            InitCommand = new RelayCommand(ViewLoad);
            JumpUnlockCommand = new RelayCommand(JumpUnlock);
            BatchClearSchoolCommand = new RelayCommand(BatchClearSchool);
        }

        private void BatchClearSchool()
        {
            var msg = "注：使用“一键清除”功能，会将您管理域内未被锁定的课表进行清除，请谨慎使用！\n   你确定要清除吗？";
            MessageBoxExControl.Default.ShowDialog("清除提示", msg, MessageType.文字提示,
                MessageBoxButtonType.确定取消, 350, 200, result =>
                {
                    // Only the 确定 answer acts: a clear-all request is sent on the 排课日志清除 token,
                    // and the current level is loaded again.
                    if (result == MessageBoxResultType.确定)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ClearSchoolParamInfo info = new ClearSchoolParamInfo();
                            info.ItemType = TreeItemType.一键清除;
                            Messenger.Default.Send(info, MessengerTokenEnum.排课日志清除);
                            EnumLevelChanged(curLevel);
                        });
                    }
                });
        }

        private void ViewLoad()
        {
            IsDection = true;
            // service.LoadData runs off the UI thread, and the level load and the IsDection reset
            // are posted back to the UI thread once it returns.
            Task.Factory.StartNew(() =>
            {
                service.LoadData();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    EnumLevelChanged(0);
                    IsDection = false;
                });
            });
        }



        /// <summary>
        /// 跳转解锁界面
        /// </summary>
        private void JumpUnlock()
        {
            Messenger.Default.Send(true, MessengerTokenEnum.解锁视图);
        }

        #endregion

        /// <summary>
        /// Each level object is cleaned up before the shared service drops its data.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            classObject.Cleanup();
            teacherObject.Cleanup();
            classRoomObject.Cleanup();
            courseObject.Cleanup();
            service.ClearData();
        }

    }
}
