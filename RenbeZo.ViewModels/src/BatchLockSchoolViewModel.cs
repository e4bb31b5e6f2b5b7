/*
 * Drives a batch-lock screen with four levels (class, teacher, classroom, course). Each level is a
 * BatchLockSchoolObject built from this view model, the shared ILockService and its TreeItemType.
 * IsDection works as a busy flag: Init, EnumLevelChanged and BatchLockSchool raise it before their
 * work and lower it again. Init loads service data on a worker task and then, on the UI
 * dispatcher, loads the level at SelectIndex; setting SelectIndex starts the same level load.
 * Cleanup tears down all four level objects and clears the service data.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using RenbeZo.IServices;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels.ViewObject;

namespace RenbeZo.ViewModels
{
	public class BatchLockSchoolViewModel : ViewModelBase
	{
		/// <summary>
		/// Busy flag; it starts true, so it reads as busy before Init has run.
		/// </summary>
		private bool isDection = true;
		public bool IsDection
		{
			get
			{
				return this.isDection;
			}
			set
			{
				if (this.isDection != value)
				{
					this.isDection = value;
					this.RaisePropertyChanged("IsDection");
				}
			}
		}

		private ILockService service;

		private BatchLockSchoolObject classObject;
		public BatchLockSchoolObject ClassObject
		{
			get
			{
				return this.classObject;
			}
			set
			{
				if (this.classObject != value)
				{
					this.classObject = value;
					this.RaisePropertyChanged("ClassObject");
				}
			}
		}

		private BatchLockSchoolObject teacherObject;
		public BatchLockSchoolObject TeacherObject
		{
			get
			{
				return this.teacherObject;
			}
			set
			{
				if (this.teacherObject != value)
				{
					this.teacherObject = value;
					this.RaisePropertyChanged("TeacherObject");
				}
			}
		}

		private BatchLockSchoolObject classRoomObject;
		public BatchLockSchoolObject ClassRoomObject
		{
			get
			{
				return this.classRoomObject;
			}
			set
			{
				if (this.classRoomObject != value)
				{
					this.classRoomObject = value;
					this.RaisePropertyChanged("ClassRoomObject");
				}
			}
		}

		private BatchLockSchoolObject courseObject;
		public BatchLockSchoolObject CourseObject
		{
			get
			{
				return this.courseObject;
			}
			set
			{
				if (this.courseObject != value)
				{
					this.courseObject = value;
					this.RaisePropertyChanged("CourseObject");
				}
			}
		}

		public ICommand InitCommand
		{
			get;
			set;
		}

		public ICommand EnumLevelChangedCommand
		{
			get;
			set;
		}
        public ICommand OpenAlllockViewICommand { get; set; }

		private int selectIndex;

		/// <summary>
		/// The setter has no equality check, so assigning the same index again still reloads that
		/// level through EnumLevelChanged before the change is raised.
		/// </summary>
		public int SelectIndex
		{
			get
			{
				return this.selectIndex;
			}
			set
			{
				this.selectIndex = value;
				this.EnumLevelChanged(this.selectIndex);
				this.RaisePropertyChanged<int>(() => this.SelectIndex);
			}
		}

		/// <summary>
		/// Set true after Init's dispatcher step succeeds and reset by Cleanup.
		/// </summary>
		private bool isInit;

		/// <summary>
		/// Holds the last level index passed to EnumLevelChanged.
		/// </summary>
		private int curLevel;

		public BatchLockSchoolViewModel(ILockService service)
		{
			this.service = service;
			this.classObject = new BatchLockSchoolObject(this, service, TreeItemType.Class);
			this.classRoomObject = new BatchLockSchoolObject(this, service, TreeItemType.ClassRoom);
			this.teacherObject = new BatchLockSchoolObject(this, service, TreeItemType.Teacher);
			this.courseObject = new BatchLockSchoolObject(this, service, TreeItemType.Course);
			this.InitCommand = new RelayCommand(new Action(this.Init));
			this.EnumLevelChangedCommand = new RelayCommand<int>(new Action<int>(this.EnumLevelChanged));
            this.OpenAlllockViewICommand = new RelayCommand(new Action(this.OpenAlllockViewCommand));
        }

        /// <summary>
        /// Raises the flag, sends its current value (true) on OpenAlllockViewToken, then lowers it,
        /// so receivers get true rather than the flag's later state.
        /// </summary>
        private void OpenAlllockViewCommand()
        {
            this.IsDection = true;
            Messenger.Default.Send<bool>(isDection, MessengerTokenEnum.OpenAlllockViewToken);
             this.IsDection = false;
        }

		/// <summary>
		/// Runs synchronously on the caller's thread, including LoadData and a 200 ms pause. It
		/// passes obj with CommonConst.TermId, 0 and CommonConst.AdminDomainTeachClassId to the
		/// service and returns the service's result, or 0 after logging if that call throws.
		/// </summary>
		public int BatchLockSchool(bool obj)
		{
			int result = 0;
			this.SetDection(true);
			this.service.LoadData();
			try
			{
				this.SetDection(false);
				result = this.service.BatchLockSchool(CommonConst.TermId, 0, obj, CommonConst.AdminDomainTeachClassId);
				Thread.Sleep(200);
				this.SetDection(false);
			}
			catch (Exception ex)
			{
				Log.SaveAs(base.GetType(), string.Concat(new object[]
				{
					"【BatchLockSchool】###行：174 初始化异常：",
					ex.Message,
					"######"
				}), null);
			}
			return result;
		}

		/// <summary>
		/// Index 0 loads class, 1 teacher, 2 classroom and 3 course; any other value loads nothing.
		/// The load waits 200 ms on a task and is then posted to the UI dispatcher, so the
		/// SelectIndex setter returns at once. This method lowers the flag itself only in the
		/// empty-classroom case.
		/// </summary>
		private void EnumLevelChanged(int obj)
		{
			this.SetDection(true);
			this.curLevel = obj;
			Task.Factory.StartNew(delegate
			{
				Thread.Sleep(200);
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					switch (obj)
					{
					case 0:
						{
							this.classObject.Load();
							break;
						}
					case 1:
						{
							this.teacherObject.Load();
							break;
						}
					case 2:
						{
							// When the shared classroom tree is null or has a Count of 0, the
							// classroom load is skipped and the busy flag is cleared directly.
							bool flag2 = CommonDataHelper.TreeClassRoom == null || CommonDataHelper.TreeClassRoom.Count <= 0;
							if (flag2)
							{
								this.SetDection(false);
							}
							else
							{
								this.classRoomObject.Load();
							}
							break;
						}
					case 3:
						{
							this.courseObject.Load();
							break;
						}
					}
				}), new object[0]);
			});
		}

		public void SetDection(bool isDection)
		{
			this.IsDection = isDection;
		}

		/// <summary>
		/// LoadData runs off the UI thread, and the level load is posted back to the dispatcher.
		/// With the default selectIndex of 0, the class level is loaded. SetDection(false) runs
		/// right after EnumLevelChanged has queued its delayed load, so the flag drops before that
		/// load runs. If the step throws, it is logged and the flag stays true.
		/// </summary>
		private void Init()
		{
			this.SetDection(true);
			Task.Factory.StartNew(delegate
			{
				this.service.LoadData();
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					try
					{
						this.EnumLevelChanged(this.selectIndex);
						this.SetDection(false);
						this.isInit = true;
					}
					catch (Exception ex)
					{
						Log.SaveAs(base.GetType(), "###行：174 初始化异常：" + ex.Message + "######", null);
					}
				}), new object[0]);
			});
		}

		/// <summary>
		/// Base cleanup runs first, then each level object's cleanup, then the service data is
		/// cleared, and the view model is marked as not initialised.
		/// </summary>
		public override void Cleanup()
		{
			base.Cleanup();
			this.ClassObject.Cleanup();
			this.TeacherObject.Cleanup();
			this.ClassRoomObject.Cleanup();
			this.CourseObject.Cleanup();
			this.service.ClearData();
			this.isInit = false;
		}
	}
}
