/*
 * Finds lessons in the arranged timetable that break scheduling rules and keeps the offending
 * teaching classes as result models for a tree view. The work has two parts. A requirement check
 * sends merged lessons to ServiceInvalidConflicts. A condition check runs local rules:
 * week-calendar bans, weekly courses, fixed slot bans, teaching-process bans, mutual exclusions,
 * distribution limits and preferred slots, followed by a term-wide conflict service call. Each
 * rule collects one InvalidResultReason per TeachClassId. It fetches or creates the shared
 * PkResultItemModel through CreateNoConditionPKModel or CreateNoRequestPKModel, sets its
 * PkConditionType, and then lets CombinResult file weeks, ids and reasons under that type.
 * GetItemData runs both checks only while the static result lists are null, then filters and
 * relabels the cached models for one view. ClearCourse2 and ClearAllInvalidCourse turn the
 * schedule ids held by those models into deletes.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.ServiceClient;
using RenbeZo.Services;

namespace RenbeZo.Services
{
    /// <summary>
    /// Instances share the static caches below, but each instance has its own dictOrg and DAO.
    /// Campus lookups cached by one instance are therefore not seen by another, while result models
    /// built by one instance are seen by all.
    /// </summary>
    public class PKResultService2: RenbeZo.IServices.IPkResultService
    {
        /// <summary>
        /// These static lists and dictionaries are shared by every instance and survive between
        /// calls. The results are computed only while both lists are null, so call Clear to force a
        /// new check.
        /// </summary>
        public static List<PkResultItemModel> TreeItemNoRequirement = null;
        /// <summary>
        /// Assigned only at the very end of GetTreeItemNoConditionChecklist, after every condition
        /// rule and the term-wide service call have run. If anything before that throws, this stays
        /// null while the condition models already built remain in DicTreeItemNoCondition.
        /// </summary>
        public static List<PkResultItemModel> TreeItemNoCondition = null;
        /// <summary>
        /// Keyed by TeachClassId. A teaching class holds a single result model per check kind, and
        /// each later violation for that class is merged into that same model.
        /// </summary>
        static Dictionary<string, PkResultItemModel> DicTreeItemNoCondition = new Dictionary<string, PkResultItemModel>();
        /// <summary>
        /// Requirement-side counterpart of DicTreeItemNoCondition. CreateNoRequestPKModel fills it,
        /// and GetTreeItemNoRequirementChecklistNew reads it when it publishes
        /// TreeItemNoRequirement. ClearAllInvalidCourse empties it before rerunning the requirement
        /// check.
        /// </summary>
        static Dictionary<string, PkResultItemModel> DicTreeItemNoRequest = new Dictionary<string, PkResultItemModel>();
        static List<PkResultItemModel> lstItemNoRequest = new List<PkResultItemModel>();
        /// <summary>
        /// Used only by GetOrgNo, which turns an online teaching class's PLATFORM_SYS_ORG_NO into a
        /// school organisation record whose ORG_NO serves as the campus.
        /// </summary>
        ServiceMiddleCourseGridDao daoMiddleCourse = new ServiceMiddleCourseGridDao();
        /// <summary>
        /// Per-instance map from TeachClassId to campus organisation number, used for online
        /// lessons only. An empty string is stored when no organisation is found, so a second
        /// lookup of the same class returns the empty string without querying again.
        /// </summary>
        Dictionary<string, string> dictOrg = new Dictionary<string, string>();
        /// <summary>
        /// Resets the cached results so that the next GetItemData runs every check again. dictOrg
        /// is emptied too, because campus lookups can change between runs.
        /// </summary>
        public void Clear()
        {

            // DicTreeItemNoRequest is emptied only inside this branch. When the requirement list
            // was never published, requirement models left from an earlier run stay in the
            // dictionary after this call. DicTreeItemNoCondition is cleared in both branches, and
            // clearing an already empty dictionary has no effect.
            if (TreeItemNoRequirement != null)
            {
                TreeItemNoRequirement.Clear();
                DicTreeItemNoRequest.Clear();
                DicTreeItemNoCondition.Clear();
            }
            if(TreeItemNoCondition!=null)
            {
                TreeItemNoCondition.Clear();
                DicTreeItemNoCondition.Clear();
            }
            // Clearing the lists is not enough to rerun the checks. GetItemData tests for null, so
            // these two assignments are what re-enable the computation.
            TreeItemNoRequirement = null;
            TreeItemNoCondition = null;
            dictOrg.Clear();
        }

        /// <summary>
        /// Reports true only when the requirement check has produced at least one offending
        /// teaching class. Results from the condition checks are not counted here.
        /// </summary>
        public bool IsHaveInvalid()
        {
            if (TreeItemNoRequirement != null && TreeItemNoRequirement.Any())
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 返回结果按不无效条件进行分类，一个结果可能出现在多个无效条件上
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="itemType"></param>
        /// <param name="isRequest"></param>
        /// <param name="adminDomain"></param>
        /// <param name="IsAllweek"></param>
        /// <returns></returns>
        public IEnumerable<PkResultItemModel> GetItemData(string termId, TreeItemType itemType, Boolean isRequest, string[] adminDomain,bool IsAllweek=false)
        {
                // Both lists must be null for the checks to run. If either list has been
                // published, the computation is skipped, even when the other list stayed null
                // after a failure. The IsAllweek value of the first call therefore decides the
                // data until Clear is called, and later calls with a different flag reuse the
                // cached results.
                if (TreeItemNoCondition == null && TreeItemNoRequirement == null)
                {
                    ServiceMiddleCourseGridDao dao = new ServiceMiddleCourseGridDao();
                    List<CourseInfo> arranged = new List<CourseInfo>(); ;
                    // Without IsAllweek, the grid is queried from CommonConst.CurWeek. With it, 0
                    // is passed, the same value ClearAllInvalidCourse uses. Both checks below
                    // receive this same list.
                    if(!IsAllweek)
                        arranged = GlobalModule.QueryMainGridAfterWeek(CommonConst.CurWeek, true, null, true);
                    else
                        arranged = GlobalModule.QueryMainGridAfterWeek(0, true, null, true);
                    // A failure in either check is logged and swallowed. In that case the view may
                    // show partial or empty results rather than an error.
                    try
                    {
                        // The condition checks run first. If they throw, the requirement check on
                        // the next line is not reached within this try block, and
                        // TreeItemNoRequirement stays null.
                        GetTreeItemNoConditionChecklist(arranged, itemType);
                        GetTreeItemNoRequirementChecklistNew(arranged);
                    }
                    catch (Exception err)
                    {
                        // The catch only logs, so GetItemData goes on and returns whatever the
                        // chosen list holds, or an empty list when that list is still null.
                        Log.SaveAs(this.GetType(), "##GetItemData #81# #", err);
                    }
                }

            System.Collections.Generic.IEnumerable<PkResultItemModel> models = null;
            // isRequest selects the requirement results, otherwise the condition results. One
            // teaching class can appear in both lists.
            models = !isRequest ? TreeItemNoCondition : TreeItemNoRequirement;

            List<PkResultItemModel> list = new List<PkResultItemModel>();
            // Returns an empty list rather than null when the chosen check has not published
            // results, for example after a failure in the block above.
            if (models == null)
            {
                return list;
            }

            // Items whose teaching class is outside the allowed administrative domains are left
            // out of the view.
            foreach (PkResultItemModel itemModel in models)
            {
                //允许的管理域范围
                if (itemModel.TeachClassId != null && CommonDataHelper.IsInDomain(itemModel.TeachClassId))
                {
                    // Names are built by concatenating with commas in CreateNo*PKModel, so repeats
                    // pile up. Each field is split and deduplicated here before display, and this
                    // rewrites the cached model in place.
                    List<string> lstSplite;
                    // SpliteData may return null. In that case the field is left unchanged rather
                    // than being set to an empty string.
                    lstSplite = CommonHelper.DataHelper.SpliteData(itemModel.TeachAdminClassName);
                    if (lstSplite != null)
                        itemModel.TeachAdminClassName = string.Join(",", lstSplite.Distinct().ToList());
                    lstSplite = CommonHelper.DataHelper.SpliteData(itemModel.ClassRoomName);
                    if (lstSplite != null)
                        itemModel.ClassRoomName = string.Join(",", lstSplite.Distinct().ToList());
                    lstSplite = CommonHelper.DataHelper.SpliteData(itemModel.TeacherName);
                    if (lstSplite != null)
                        itemModel.TeacherName = string.Join(",", lstSplite.Distinct().ToList());
                    lstSplite = CommonHelper.DataHelper.SpliteData(itemModel.CourseName);
                    if (lstSplite != null)
                        itemModel.CourseName = string.Join(",", lstSplite.Distinct().ToList());
                    // Each view gets its own clone with its own ItemName, so the cached model is
                    // not relabelled for the other views.
                    PkResultItemModel temp = itemModel.Clone();
                    // Clones that pass their view's filter get ItemName set to the field for that
                    // view. A model is visited once per call, so it appears at most once in the
                    // returned list.
                    switch (itemType)
                    {
                        //行政班教学要求检测
                        case TreeItemType.AdminClass:
                            // A class is shown under administrative classes only when it has an
                            // administrative class name and a non-empty teaching class name.
                            if (string.IsNullOrEmpty(itemModel.TeachAdminClassName) || !CommonHelper.DataHelper.SpliteData(itemModel.TeachingClassName).Any())
                            {
                                // The names were already rewritten above, so a model skipped for
                                // this view is still deduplicated in the shared cache.
                                continue;
                            }
                            temp.ItemName = itemModel.TeachAdminClassName;
                         break;
                       //教室教学要求检测
                        case TreeItemType.ClassRoom:
                        // Online lessons have no physical room, so they are left out of the
                        // classroom view.
                        if (string.IsNullOrEmpty(itemModel.ClassRoomName) || itemModel.CourseInfo.ClassRoomType == ClassRoomTypeEnum.线上)
                        {
                            continue;
                        }

                        temp.ItemName = itemModel.ClassRoomName;
                        break;
                        //老师教学要求检测
                        case TreeItemType.Teacher:
                        // The teacher and course views apply no emptiness filter. A model with no
                        // teacher or course name still appears, with that empty value as its
                        // ItemName.
                        temp.ItemName = itemModel.TeacherName;
                        break;
                        //课程教学要求检测
                        case TreeItemType.Course:
                        temp.ItemName = itemModel.CourseName;
                        break;
                        // Any other TreeItemType keeps the clone without setting ItemName, and the
                        // clone is still added to the list.
                        default:
                        break;
                    }

                    list.Add(temp);
                }
           }
     

            return list;
        }

        public IEnumerable<PkResultItemModel> GetAllNavTreeNodes(string termId, params string[] adminDomain)
        {
            List<PkResultItemModel> list = new List<PkResultItemModel>();
            return list;
        }

        /// <summary>
        /// Requirement check. It sends the merged lessons to ServiceInvalidConflicts and records
        /// one model per teaching class in DicTreeItemNoRequest. Lessons whose TeachClassType is 项目
        /// are excluded before the check.
        /// </summary>
        private void GetTreeItemNoRequirementChecklistNew(List<CourseInfo> arranged)
        {

            // A new client is created for each requirement run. Its SearchInvalidReasons call is
            // the only source of conflicts for the requirement results.
            var parableInvalidServe = new ServiceClient.ServiceInvalidConflicts();
            List<CourseInfo> lstOldCourse = arranged.Where(c => c.TeachClassType != TeachClassTypeEnum.项目).ToList();
            ManualScheduleService p = ManualScheduleService.Instance;
            // Names are corrected before merging so the conflict service and the models see
            // complete names.
            p.CorrectCourseNameInfo(lstOldCourse, null, false);

            var arrangedOrg = PkConditionService.Instance.PkSubsection;
            // One InvalidResultReason per TeachClassId is gathered over all reasons and conflicts,
            // and the whole dictionary is merged only once, after the loop.
            Dictionary<string, InvalidResultReason> invalidReasonData = new Dictionary<string, InvalidResultReason>();
            // ConvertCourseInfoBy merges lessons for the service call. Composite results carry
            // their member lessons in CouserInfos, and those members are unpacked below.
            List<CourseInfo> mergeCourseInfoItems = p.ConvertCourseInfoBy(lstOldCourse);

            IEnumerable<ReasonInfo> mutexData;
            try
            {
                mutexData = parableInvalidServe.SearchInvalidReasons(mergeCourseInfoItems, false);
                // A null or empty reply is treated as "no conflicts" rather than as a failure.
                if (mutexData == null || mutexData.Count() < 1)
                {
                    mutexData = new List<ReasonInfo>();
                }
                // Each ReasonInfo can carry several ConflictInfo entries. A ReasonInfo with a null
                // Confilicts list adds nothing.
                foreach (ReasonInfo mutex in mutexData)
                {
                        if (mutex.Confilicts != null)
                        {
                            foreach (ConflictInfo conflicatInfo in mutex.Confilicts)
                            {
                                CourseInfo cinfo = conflicatInfo.CourseInfo;
                                // For a composite lesson, every member is marked, and all member
                                // ScheduleResultIds are attached to each one. Deleting any member
                                // then removes the whole group.
                                if (cinfo.TeachClassType != TeachClassTypeEnum.单班)
                                {//复合
                                    // A composite lesson whose CouserInfos is null records
                                    // nothing, because only its members are marked and never the
                                    // composite itself.
                                    if (cinfo.CouserInfos != null)
                                        foreach (CourseInfo cobj in cinfo.CouserInfos)
                                        {
                                            // AddInvalid is called with its default allType of
                                            // 禁用课表 here, so each member is filed in the
                                            // requirement models under the conflict's own
                                            // PkConfitionType.
                                            AddInvalid(cinfo.CouserInfos, cobj, ref invalidReasonData, conflicatInfo.ConflicReason, conflicatInfo.PkConfitionType);
                                        }
                                }
                                else
                                {//单班
                                    // A single-class lesson is both the lesson to mark and the
                                    // only id source, so only its own ScheduleResultId is
                                    // attached.
                                    AddInvalid(new List<CourseInfo>() { cinfo }, cinfo, ref invalidReasonData, conflicatInfo.ConflicReason, conflicatInfo.PkConfitionType);
                                }
                            }
                        }
                }
            }
            catch(Exception err)
            {
                // Exceptions from the service are logged, and the models collected so far are
                // still published below.
                Log.SaveAs(this.GetType(), "无效#179异常#", err);
            }

            // CombinResult runs with its default isrequest=true, so these reasons go to the
            // requirement dictionary.
            CombinResult(invalidReasonData);
            // A new list is created even when no model qualifies. An empty but non-null list is
            // still enough to stop GetItemData from rerunning the checks.
            TreeItemNoRequirement = new List<PkResultItemModel>();
            foreach (KeyValuePair<string, PkResultItemModel> item in DicTreeItemNoRequest)
            {
                PkResultItemModel model = item.Value;
                var weekCount = model.Weeks.Count;
                // Only models that actually received a reason are published. Models created as a
                // side effect with no reason stay hidden.
                if (model.Reasons != null && model.Reasons.Count >= 1)
                {
                    // TreeItemObjectId is the comma-joined list of every id collected for the
                    // model, repeats included, because AllTreeItemObjectIds is appended to without
                    // checks.
                    model.TreeItemObjectId = string.Join(",", model.AllTreeItemObjectIds);
                    string reasons = String.Join("\n", model.Reasons);
                    // Reasons may already contain several newline-joined lines. They are split
                    // again so duplicates across merges collapse, then sorted for a stable display
                    // order.
                    var distinctReasons = System.Text.RegularExpressions.Regex.Split(reasons, "\n").Distinct().OrderBy(reson => reson);
                    // Example: if Reasons holds "b\na" and "a", the join gives "b\na\na".
                    // Splitting gives b, a, a; Distinct leaves b, a; and sorting stores "a\nb".
                    model.NotReason = String.Join("\n", distinctReasons);
                    TreeItemNoRequirement.Add(model);
                }
            }
        }

        /// <summary>
        /// Records one conflict for cinfo. allType chooses the target: the default 禁用课表 writes to
        /// the requirement models, and any other value writes to the condition models. ctype keys
        /// the weeks and schedule ids. allCourse supplies the ids to delete, for example every
        /// member of a composite lesson.
        /// </summary>
        void AddInvalid(List<CourseInfo> allCourse, CourseInfo cinfo, ref Dictionary<string, InvalidResultReason> invalidData, string sreason, PkConditionType ctype,PkConditionType allType = PkConditionType.禁用课表 )
        {
            PkResultItemModel model = null;

            // Only the 禁用课表 default selects the requirement models. The term-wide conflict loop in
            // the condition check passes 无效条件 and so reaches CreateNoConditionPKModel.
            if(allType== PkConditionType.禁用课表){

                model = CreateNoRequestPKModel(cinfo);
            }
            else
            {
                model = CreateNoConditionPKModel(cinfo);
            }
            // A null model means the lesson lacked the identifiers needed to key it, so it is
            // skipped silently.
            if (model == null) return;
            // Weeks holds one list per condition type. The same week can be added more than once
            // when several conflicts hit one teaching class in the same week.
            if (model.Weeks.ContainsKey(ctype))
            {
                model.Weeks[ctype].Add(cinfo.Week);
            }
            else
            {
                model.Weeks.Add(ctype, new List<int>() { cinfo.Week });
            }
            // PkConditionType is overwritten by each conflict. CombinResult later files the
            // accumulated weeks, ids and reasons under the last type set for the model, not under
            // each conflict's own type.
            model.PkConditionType = ctype;
            model.AllPkConditionType.Add(ctype);
            // For a single lesson this is just its own id, and for a composite it is every
            // member's id. A new list is built on each call, so models do not share one id list.
            List<string> allScheduleIds = allCourse.Select(item => item.ScheduleResultId).ToList();
            if (model.ScheduleResultIds.ContainsKey(ctype))
            {
                model.ScheduleResultIds[ctype].AddRange(allScheduleIds);
            }
            else
            {
                model.ScheduleResultIds.Add(ctype, allScheduleIds);
            }
            // ConflictStrs keeps the raw reason string for every conflict, grouped by type,
            // alongside the merged reasons that CombinResult writes.
            if (!model.ConflictStrs.ContainsKey(ctype)) model.ConflictStrs.Add(ctype, new List<string>());
            model.ConflictStrs[ctype].Add(sreason);


            InvalidResultReason ir;

            // invalidData is keyed by TeachClassId. A second conflict for the same class adds
            // another reason and week to the existing entry.
            if (!invalidData.ContainsKey(model.TeachClassId))
            {
                ir = new InvalidResultReason();
                // Lattic is the first lesson seen for the teaching class. CombinResult later looks
                // the model up again through this lesson, so Lattic must still pass the create
                // method's null checks.
                ir.Lattic = cinfo;
                ir.AddReason(sreason, cinfo.Week);
                ir.AddNewReason(sreason, cinfo.WeekDay, cinfo.Week, cinfo.Section, cinfo.TimeType);
                invalidData.Add(model.TeachClassId, ir);
            }
            else
            {
                ir = invalidData[model.TeachClassId];
                ir.AddReason(sreason, cinfo.Week);
                ir.AddNewReason(sreason, cinfo.WeekDay, cinfo.Week, cinfo.Section, cinfo.TimeType);
            }
        }

        /// <summary>
        /// Returns the shared requirement model for cinfo1's teaching class and creates it on first
        /// use. The input is cloned and its CouserInfos cleared, so the cached model never holds
        /// the caller's object or nested members. Returns null for a null clone or a null
        /// TeachClassId.
        /// </summary>
        PkResultItemModel CreateNoRequestPKModel(CourseInfo cinfo1)
        {         

                var cinfo = cinfo1.Clone();
                if (cinfo == null || cinfo.TeachClassId == null)
                {
                    return null;
                }
                cinfo.CouserInfos = null;
                PkResultItemModel model = null;
                // The first lesson of a teaching class supplies the model's base names, ids and
                // CourseInfo. Later lessons only add to the names and id lists.
                if (!DicTreeItemNoRequest.ContainsKey(cinfo.TeachClassId))
                {
                    // Names are corrected only when the teacher name is missing, and only for the
                    // clone.
                    if (string.IsNullOrEmpty(cinfo.TeacherName))
                    {
                        ManualScheduleService.Instance.CorrectCourseNameInfo(new List<CourseInfo>() { cinfo }, null, false);
                    }
                    model = new PkResultItemModel();
                    model.CourseInfo = cinfo;
                    model.TeachClassId = cinfo.TeachClassId;
                    model.AllCourseInfo.Add(cinfo);
                    // The clone's ObjectIds become the starting AllTreeItemObjectIds, which the
                    // repeat branch below then extends with room, admin class and teacher ids.
                    model.AllTreeItemObjectIds = cinfo.ObjectIds;
                    model.TeachingClassName = cinfo.TeachingClassName;
                    model.TeacherName = cinfo.TeacherName;
                    model.TeachAdminClassName = cinfo.AdminClassName;
                    // The room ids go to the list overload of GetClassroomName, so a lesson with
                    // no room ids gets 无需教室 as its starting room name.
                    model.ClassRoomName = GetClassroomName(cinfo.ClassRoomId);
                    model.CourseName = cinfo.CourseName;
                    // CourseIds, Reasons and AllPkConditionType are created here. TeacherIds,
                    // ClassRoomIds, TeachAdminClassIds and the Weeks, ScheduleResultIds and
                    // ConflictStrs dictionaries are used without being created in this file.
                    model.CourseIds = new List<string>();
                    model.Reasons = new List<string>();
                    model.AllPkConditionType = new List<PkConditionType>();
                    DicTreeItemNoRequest.Add(cinfo.TeachClassId, model);
                }
                else
                {
                    //重复多次
                    model = DicTreeItemNoRequest[cinfo.TeachClassId];
                    // On a repeat, names are corrected when the course name is missing. A new
                    // model checks the teacher name instead.
                    if (string.IsNullOrEmpty(cinfo.CourseName))
                    {
                        ManualScheduleService.Instance.CorrectCourseNameInfo(new List<CourseInfo>() { cinfo }, null, false);
                    }
                    // The same lesson can be reported by several rules. It is stored once in
                    // AllCourseInfo, matched on ScheduleResultId.
                    var handexistsItem = model.AllCourseInfo.FirstOrDefault(m => m.ScheduleResultId == cinfo.ScheduleResultId);

                    if (handexistsItem == null)
                    {
                        model.AllCourseInfo.Add(cinfo);
                    }

                    // Names and object ids are appended without a duplicate check. GetItemData
                    // later removes the repeats from the names; AllTreeItemObjectIds keeps them.
                    model.ClassRoomName = model.ClassRoomName + ","  + GetClassroomName(cinfo.ClassRoomId);
                    model.AllTreeItemObjectIds.AddRange(cinfo.ClassRoomId);
                    model.TeachAdminClassName = model.TeachAdminClassName + "," + cinfo.AdminClassName;
                    model.AllTreeItemObjectIds.AddRange(cinfo.AdminClassIds);
                    model.TeacherName = model.TeacherName + "," + cinfo.TeacherName;
                    model.AllTreeItemObjectIds.AddRange(cinfo.TeacherId);

                }
                // This runs for both new and existing models, so CourseIds, TeacherIds and the
                // other id lists can hold repeats.
                model.CourseIds.Add(cinfo.CourseId);
                model.TeacherIds.AddRange(cinfo.TeacherId);
                model.ClassRoomIds.AddRange(cinfo.ClassRoomId);
                model.TeachAdminClassIds.AddRange(cinfo.AdminClassIds);

       
            return model;
        }

        /// <summary>
        /// The condition-side counterpart of CreateNoRequestPKModel. It additionally requires
        /// CourseId and SubSectionId to be non-empty, and returns null otherwise. Every caller must
        /// be able to handle that null.
        /// </summary>
        PkResultItemModel CreateNoConditionPKModel(CourseInfo cinfo1)
        {           
                var cinfo = cinfo1.Clone();
                // Example: a lesson with a TeachClassId but an empty SubSectionId yields null
                // here. Condition rules then skip it, while the requirement side would still
                // record it.
                if (cinfo == null || cinfo.TeachClassId == null || string.IsNullOrEmpty(cinfo.CourseId) || string.IsNullOrEmpty(cinfo.SubSectionId)) { return null; }
                cinfo.CouserInfos = null;
                PkResultItemModel model = null;
                if (!DicTreeItemNoCondition.ContainsKey(cinfo.TeachClassId))
                {
                    model = new PkResultItemModel();
                    // Names are corrected before the model copies them, so a course name filled in
                    // by CorrectCourseNameInfo is stored on the model.
                    if (string.IsNullOrEmpty(cinfo.CourseName))
                    {
                        ManualScheduleService.Instance.CorrectCourseNameInfo(new List<CourseInfo>() { cinfo }, null, false);
                    }

                    model.CourseInfo = cinfo;
                    model.TeachClassId = cinfo.TeachClassId;
                    model.AllCourseInfo.Add(cinfo);
                    model.AllTreeItemObjectIds = cinfo.ObjectIds;
                    model.TeachingClassName = cinfo.TeachingClassName;
                    model.TeacherName = cinfo.TeacherName;
                    model.TeachAdminClassName = cinfo.AdminClassName;
                    // On first creation the room name is resolved from the room ids, while later
                    // lessons append their own ClassRoomName.
                    model.ClassRoomName = GetClassroomName(cinfo.ClassRoomId);
                    model.CourseIds = new List<string>();
                    // On first creation CourseId is added here and again at the shared step below,
                    // so a new model starts with the id twice.
                    model.CourseIds.Add(cinfo.CourseId);
                    model.CourseName = cinfo.CourseName;
                    model.Reasons = new List<string>();
                    model.AllPkConditionType = new List<PkConditionType>();
                    DicTreeItemNoCondition.Add(cinfo.TeachClassId, model);
                }
                else
                {
                    if (string.IsNullOrEmpty(cinfo.CourseName))
                    {
                        ManualScheduleService.Instance.CorrectCourseNameInfo(new List<CourseInfo>() { cinfo }, null, false);
                    }
                    //重复多次
                    model = DicTreeItemNoCondition[cinfo.TeachClassId];
                    // Lessons are matched by ScheduleResultId, so the same lesson reported by
                    // several rules is kept once in AllCourseInfo, even though names and ids are
                    // appended on every call.
                    var handexistsItem = model.AllCourseInfo.FirstOrDefault(m=>m.ScheduleResultId== cinfo.ScheduleResultId);

                    if (handexistsItem == null)
                    {
                        model.AllCourseInfo.Add(cinfo);
                    }
                    // Unlike the requirement model, this uses the lesson's ClassRoomName directly
                    // instead of resolving the room ids.
                    model.ClassRoomName = model.ClassRoomName + "," + cinfo.ClassRoomName;
                    model.AllTreeItemObjectIds.AddRange(cinfo.ClassRoomId);
                    model.TeachAdminClassName = model.TeachAdminClassName + "," + cinfo.AdminClassName;
                    model.AllTreeItemObjectIds.AddRange(cinfo.AdminClassIds);
                    model.TeacherName = model.TeacherName + "," + cinfo.TeacherName;
                    model.AllTreeItemObjectIds.AddRange(cinfo.TeacherId);
                }
                model.CourseIds.Add(cinfo.CourseId);
                model.TeacherIds.AddRange(cinfo.TeacherId);
                model.ClassRoomIds.AddRange(cinfo.ClassRoomId);
                model.TeachAdminClassIds.AddRange(cinfo.AdminClassIds);



            return model;
        }

        /// <summary>
        /// 不满足有限条件检测
        /// </summary>
        /// <returns></returns>
        IEnumerable<PkResultItemModel> GetTreeItemNoConditionChecklist(List<CourseInfo> arranged, TreeItemType type)
        {
            // normalCourse is every lesson sorted by week. nomalCourse is the subset whose
            // teaching class is in DomainDic. Some checks search the full set and others only the
            // in-domain set, so the two must not be swapped.
            List<CourseInfo> normalCourse=arranged.OrderBy(items=> items.Week).ToList();
            List<CourseInfo> nomalCourse = normalCourse.Where(c => !string.IsNullOrEmpty(c.TeachClassId) && CommonConst.DomainDic.ContainsKey(c.TeachClassId)).ToList();
            // All week-calendar ban rows are read once and split into two lists by BAN_TYPE. Both
            // lists are then searched for every lesson.
            var queryweekClandarBan = PkConditionService.Instance.WeekClandarBan;
            // Calendar bans with BAN_TYPE 2 mark slots reserved for 任意选修 (free electives). Every
            // other ban type blocks the slot outright.
            var weekClandarBanWeek = queryweekClandarBan.Where(c => c.BAN_TYPE == 2);
            var weekClandarBanNot = queryweekClandarBan.Where(c => c.BAN_TYPE != 2);
            //满足周期禁排
            bool isExistWeekClandarBanWeek = weekClandarBanWeek != null && weekClandarBanWeek.Count() > 0;
            //不满足周期禁排
            bool isExistWeekClandarBanNot = false;
            string notReasonWeekClandar = null;
            var PkTeachingProcessBan = PkConditionService.Instance.TeachingProcessBan;
            // Lessons are grouped by week first, so ConvertCourseInfoBy only merges lessons that
            // fall in the same week.
            var grpTeach = nomalCourse.GroupBy(p => p.Week).ToList();
            PkResultItemModel PkItemNoCon = null;
            string notReason = "";
            StringBuilder sb = new StringBuilder();
            Dictionary<string, InvalidResultReason> dicInvalid = new Dictionary<string, InvalidResultReason>();

            foreach (var grpitem in grpTeach)
            {
                var currWeek = grpitem.Key;
                // The merged lessons carry their members in CouserInfos, which the flagging step
                // below unpacks when more than one member is present.
                List<CourseInfo> courseObjs = ManualScheduleService.Instance.ConvertCourseInfoBy(grpitem.ToList());

                foreach (CourseInfo cinfo in courseObjs)
                {
                    var groupId = cinfo.ObjectIds;
                    // sweekday describes the lesson's week, day, time type and section. It becomes
                    // the prefix of every week-calendar reason added for this lesson.
                    string sweekday = CommonHelper.DataHelper.FormatWeekPromptInfo(cinfo.Week, cinfo.WeekDay, (int)cinfo.TimeType, cinfo.Section, "{0}{1}第{2}节");
                    int weekday = cinfo.WeekDay;

                    // Looks for an elective-reserved row at this lesson's exact time type, weekday
                    // and section. A null result means the slot is not reserved.
                    var beginTimeInfo = weekClandarBanWeek.FirstOrDefault(c => c.TIME_TYPE == (int)cinfo.TimeType && c.DAY == cinfo.WeekDay && c.KNOB == cinfo.Section);
                    // These flags are reset for every lesson, so a reason from the previous lesson
                    // does not carry over.
                    isExistWeekClandarBanNot = false;
                    notReasonWeekClandar = null;
                    var banType = PkConditionType.周历禁排;
                    if (isExistWeekClandarBanWeek)
                    {
                        // Electives placed outside a reserved slot are flagged, and so are
                        // non-electives placed inside one. With no BAN_TYPE 2 rows, neither case
                        // applies.
                        bool isbenkeshengxuanxiu = cinfo.ELECTIVE_TYPE == ElectiveTypeEnum.任意选修;
                        if (isbenkeshengxuanxiu && beginTimeInfo == null)
                        {
                            isExistWeekClandarBanNot = true;
                            banType = PkConditionType.周历禁排;
                            notReasonWeekClandar = ",禁排任意选修课！";
                        }
                        else if (!isbenkeshengxuanxiu && beginTimeInfo != null)
                        {
                            isExistWeekClandarBanNot = true;
                            banType = PkConditionType.周历禁排;
                            notReasonWeekClandar = ",只能安排任意选修课！";
                        }
                    }

                    // Checked after the elective rule, so a blocked slot replaces the elective
                    // reason with ",周历禁排！".
                    if (weekClandarBanNot.Count() > 0)
                    {
                        //禁排时间
                        beginTimeInfo = weekClandarBanNot.FirstOrDefault(c => c.TIME_TYPE == (int)cinfo.TimeType && c.DAY == cinfo.WeekDay && c.KNOB == cinfo.Section);
                        if (beginTimeInfo != null)
                        {
                            isExistWeekClandarBanNot = true;
                            banType = PkConditionType.周历禁排;
                            notReasonWeekClandar = ",周历禁排！";
                        }
                       
                    }
                    if (isExistWeekClandarBanNot)
                    {
                        // A merged lesson with more than one member flags every member, and all
                        // member ids are attached to each. A single lesson is flagged alone.
                        if (cinfo.CouserInfos != null && cinfo.CouserInfos.Count > 1)
                        {
                            // The member ids are computed once and attached to every member, both
                            // in ScheduleResultIds and through AddPKSRIds.
                            var PkSRIds = cinfo.CouserInfos.Select(m => m.ScheduleResultId).ToList();
                            foreach (CourseInfo cinfoItem in cinfo.CouserInfos)
                            {
                                // Each member is looked up or created on its own. A member that
                                // fails the create checks is skipped while the other members are
                                // still recorded.
                                PkItemNoCon = CreateNoConditionPKModel(cinfoItem);
                                if (PkItemNoCon == null)
                                    continue;
                                notReason = sweekday + notReasonWeekClandar;
                                PkItemNoCon.PkConditionType = banType;
                                PkItemNoCon.AllPkConditionType.Add(banType);
                                if (PkItemNoCon.ScheduleResultIds.ContainsKey(banType))
                                {
                                    PkItemNoCon.ScheduleResultIds[banType].AddRange(PkSRIds);
                                }
                                else
                                {
                                    PkItemNoCon.ScheduleResultIds.Add(banType, PkSRIds);
                                }
                                PkItemNoCon.AddPKSRIds(banType, PkSRIds);
                                // dicInvalid is keyed by each member's own TeachClassId, so
                                // members of different teaching classes get separate entries. The
                                // first member seen becomes that entry's Lattic.
                                if (!dicInvalid.ContainsKey(cinfoItem.TeachClassId))
                                {
                                    InvalidResultReason data = new InvalidResultReason();
                                    data.Lattic = cinfoItem;
                                    dicInvalid.Add(cinfoItem.TeachClassId, data);
                                    data.AddReason(notReason, cinfoItem.Week);
                                    // AddReason gets the full slot text with the ban wording,
                                    // while AddNewReason gets only the fixed label 周历禁排 with the
                                    // slot details.
                                    data.AddNewReason("周历禁排", cinfoItem.WeekDay, cinfoItem.Week, cinfoItem.Section, cinfoItem.TimeType);
                                }
                                else
                                {
                                    var data = dicInvalid[cinfoItem.TeachClassId];
                                    data.AddReason(notReason, cinfoItem.Week);
                                    data.AddNewReason("周历禁排", cinfoItem.WeekDay, cinfoItem.Week, cinfoItem.Section, cinfoItem.TimeType);
                                }
                            }
                        }
                        else
                        {
                            // Unlike the merged branch, this branch does not fill
                            // ScheduleResultIds. The lesson's own id reaches that dictionary only
                            // when CombinResult adds Lattic's id under the model's current type.
                            PkItemNoCon = CreateNoConditionPKModel(cinfo);
                            if (PkItemNoCon == null)
                                continue;
                            notReason = sweekday + notReasonWeekClandar;
                            PkItemNoCon.PkConditionType = banType;
                            PkItemNoCon.AllPkConditionType.Add(banType);
                            PkItemNoCon.AddPKSRIds(banType, new List<string>() { cinfo.ScheduleResultId });
                            if (!dicInvalid.ContainsKey(cinfo.TeachClassId))
                            {
                                InvalidResultReason data = new InvalidResultReason();
                                data.Lattic = cinfo;
                                dicInvalid.Add(cinfo.TeachClassId, data);
                                data.AddReason(notReason, cinfo.Week);
                                data.AddNewReason("周历禁排", cinfo.WeekDay, cinfo.Week, cinfo.Section, cinfo.TimeType);
                            }
                            else
                            {
                                var data = dicInvalid[cinfo.TeachClassId];
                                data.AddReason(notReason, cinfo.Week);
                                data.AddNewReason("周历禁排", cinfo.WeekDay, cinfo.Week, cinfo.Section, cinfo.TimeType);
                            }
                        }
                        

                    }
                }
            }
            // Week-calendar results are merged before the other rules run. Each later rule calls
            // CombinResult itself, and the order changes which PkConditionType a model ends on.
            CombinResult(dicInvalid,false);
            // The week-course, fixed-ban and teaching-process rules see only in-domain lessons.
            // The exclusion, distribution and priority rules also get the full list, so they can
            // match against out-of-domain lessons while flagging only in-domain ones.
            GetWeekScheduleResult(nomalCourse);
            GetForbidStaticByPKResult(nomalCourse);
            GetWeekClandarBanNew(nomalCourse);
            GetExcludeConflicatInfo(normalCourse,nomalCourse);
            // Distribution rows are read for CommonConst.TermId. The termId passed to GetItemData
            // is not used here.
            GetDistributionByPKResultNew(CommonConst.TermId,normalCourse,nomalCourse);
            GetPriorityByPKResultNew(normalCourse,nomalCourse);


            // Only in-domain lessons are merged for the term-wide call. The requirement check, by
            // contrast, merges every lesson except 项目 ones.
            List<CourseInfo> mergeCourseInfoItems = ManualScheduleService.Instance.ConvertCourseInfoBy(nomalCourse);
            Dictionary<string, InvalidResultReason> invalidReasonData = new Dictionary<string, InvalidResultReason>();
            ServiceInvalidConflicts confils = new ServiceInvalidConflicts();
            // PlatoonByTerm is called without a try block here, so a failure propagates to the
            // catch in GetItemData. When that happens the condition list stays null.
            IEnumerable<ReasonInfo> mutexData = confils.PlatoonByTerm(mergeCourseInfoItems);
            foreach (ReasonInfo mutex in mutexData)
            {
                    if (mutex.Confilicts != null)
                    {
                        foreach (ConflictInfo conflicatInfo in mutex.Confilicts)
                        {
                            // Composite results are unpacked into their members the same way as in
                            // the requirement check. The difference is that the members go to the
                            // condition models.
                            CourseInfo cinfo = conflicatInfo.CourseInfo;
                            if (cinfo.TeachClassType != TeachClassTypeEnum.单班)
                            {//复合
                                if (cinfo.CouserInfos != null)
                                    foreach (CourseInfo cobj in cinfo.CouserInfos)
                                        AddInvalid(cinfo.CouserInfos, cobj, ref invalidReasonData, conflicatInfo.ConflicReason, conflicatInfo.PkConfitionType, PkConditionType.无效条件);
                            }
                            else //单班
                                AddInvalid(new List<CourseInfo>() { cinfo }, cinfo, ref invalidReasonData, conflicatInfo.ConflicReason, conflicatInfo.PkConfitionType, PkConditionType.无效条件);
                        }
                    }
            }
            // AddInvalid has been passing 无效条件 as allType, so these entries go to the condition
            // models.
            CombinResult(invalidReasonData, false);



            // This list is built only after every rule above has merged its results, so models
            // touched by several rules are published once, with all their reasons.
            TreeItemNoCondition = new List<PkResultItemModel>();

            foreach (var item in DicTreeItemNoCondition)
            {
                PkResultItemModel model = item.Value;

                // Models created by a rule that never merged a reason, for example through a
                // skipped path, have an empty Reasons list and are not published.
                if (model.Reasons != null && model.Reasons.Count >= 1)
                {
                    model.TreeItemObjectId = string.Join(",", model.AllTreeItemObjectIds);
                    string reasons = string.Join("\n", model.Reasons);
                    var distinctReasons = System.Text.RegularExpressions.Regex.Split(reasons, "\n").Distinct().OrderBy(reson => reson);
                    model.NotReason = String.Join("\n", distinctReasons);
                    TreeItemNoCondition.Add(model);
                }
            }
            // GetItemData ignores this return value and reads the static field instead.
            return TreeItemNoCondition;
        }

        /// <summary>
        /// 周课检测
        /// </summary>
        void GetWeekScheduleResult(List<CourseInfo> lists)
        {
            var arrangedOrg = PkConditionService.Instance.PkSubsection;
            // Each PkSubsection row with TEACH_WEEKS yields its teaching class id and the weeks
            // parsed from that field. Tokens that are not integers are dropped, so the tokens 3, x
            // and 5 give [3, 5].
            var pkWeekInfoItems = arrangedOrg.Where(item => !string.IsNullOrEmpty(item.TEACH_WEEKS)).Select(item => new
            {
                pkClassId = item.PK_TEACH_CLASS_ID,
                weeks = CommonHelper.DataHelper.SpliteData(item.TEACH_WEEKS).AsEnumerable().
                Select(it => new { it, isTrue = Int32.TryParse(it, out int i) }).Where(a => a.isTrue).Select(a => Int32.Parse(a.it)).ToList()
            }).ToList();
            // With no weekly-course rows the check ends before any lookup.
            if (!pkWeekInfoItems.Any()) return;

            Dictionary<string, InvalidResultReason> dicInvalidReason = new Dictionary<string, InvalidResultReason>();
            foreach (var item in pkWeekInfoItems)
            {
                // The teaching class's admin classes come from PkClassMiddle, matched on
                // PK_TEACH_CLASS_ID. The names are built only when a clash occurs.
                var classMiddell = PkConditionService.Instance.PkClassMiddle;
                var adminClassMiddle = classMiddell.Where(it => it.PK_TEACH_CLASS_ID == item.pkClassId);
                var lstAdminClass = adminClassMiddle.Select(it => it.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).ToList();
                string adminClassName = string.Empty;
                foreach (var weekItem in item.weeks)
                {
                    // Any lesson in that week that shares at least one admin class with the
                    // teaching class counts as a clash, whatever teaching class it belongs to.
                    var infos = lists.Where(it => it.AdminClassIds.Exists(lstAdminClass.Contains) && it.Week == weekItem).ToList();

                    if (infos.Any())
                    {
                        // The class name list is built once per teaching class, and only when a
                        // clash is found.
                        if (String.IsNullOrEmpty(adminClassName))
                        {
                            adminClassName = String.Join(",", lstAdminClass.Select(id => CommonDataHelper.GetAdminClassName(id)));
                        }

                        // Example: admin classes named A and B give the reason "A,B为周课". The same
                        // text is used for every clashing lesson of this teaching class.
                        string reason = $"{adminClassName}为周课";
                        foreach (var info in infos)
                        {
                            // CombinValue widens each lesson to its group partners. It ignores
                            // lessons missing from lists, which here is the in-domain list.
                            CombinValue(lists, info, reason, PkConditionType.周课最大连排节数, dicInvalidReason);
                        }
                    }
                }
            }
            CombinResult(dicInvalidReason, false);
        }


        /// <summary>
        /// Fixed slot bans, limited to rows with ChooseType 1. LimitType selects the kind of banned
        /// object: 1 is an administrative class, 2 a teacher, 3 a course and 4 a room. A lesson
        /// clashes when it sits in the banned day, section and time type and its ObjectIds contain
        /// the banned id.
        /// </summary>
        public void GetForbidStaticByPKResult(List<CourseInfo> lists)
        {

            List<PkScheduleLimitBanSlotsMiddle> items = PkConditionService.Instance.LimitBan;
            // A null or empty ban list ends the rule before anything is merged.
            if (items == null || items.Count < 1) return;
            //按班级禁排,老师禁排，课程禁排，教室禁排

            var distinctResultItems = items.Where(M => M.LimitTypeName.Contains("指定选修0-2")).ToList();
            PkResultItemModel model = null;

            Dictionary<string, InvalidResultReason> dicInvalid = new Dictionary<string, InvalidResultReason>();
            // Every later loop in this method works only on these ChooseType 1 rows.
            items = items.Where(n => n.ChooseType == 1).ToList();
            foreach (var ban in items)
            {
                var LimitTypeId = ban.LimitTypeId;
                int DAY = ban.DAY;
                int KNOB = ban.KNOB;
                int TimeType = ban.TIME_TYPE;
                int LimitType = ban.LimitType;
                // Candidate lessons are those whose weekday, section and time type equal the ban
                // row. The id test below narrows them to lessons that involve the banned object.
                var infos = lists.Where(c => c.WeekDay == DAY && c.Section == KNOB && (int)c.TimeType == TimeType).ToList();
                // {0} takes the banned object's name with its kind, and {1} the slot text built
                // from the ban row.
                var reason = @"'{0}'条件禁排'{1}'";
                if (infos.Count() > 0)
                {
                    // The banned id must be one of the lesson's ObjectIds, so the same test serves
                    // class, teacher, course and room bans.
                    foreach (var info in infos)
                        if (info.ObjectIds.Contains(ban.LimitTypeId))
                        {

                            // The whole group sharing the slot is flagged, so the offending lesson
                            // is not deleted apart from its grouped partners.
                            var doubleInfos = GetDoubleSchedule(lists, info);
                            var PkSRIds = doubleInfos.Select(item => item.ScheduleResultId).ToList();
                            foreach (CourseInfo cinfoItem in doubleInfos)
                            {
                                model = CreateNoConditionPKModel(cinfoItem);
                                if (model == null)
                                    continue;


                                // A LimitType outside 1 to 4 keeps 无效条件 and an empty label, but
                                // the lesson is still recorded.
                                PkConditionType banType = PkConditionType.无效条件;
                                string strBanType = string.Empty;
                                string sObjectResult = "";
                                switch (LimitType)
                                {
                                    case 1:
                                        sObjectResult = CommonDataHelper.GetAdminClassName(ban.LimitTypeId) + "班级";
                                        banType = PkConditionType.禁排班级;
                                        strBanType = "班级禁排";
                                        break;
                                    case 2:
                                        sObjectResult = GetUserName(ban.LimitTypeId) + "老师";
                                        banType = PkConditionType.禁排老师;
                                        strBanType = "固定禁排";
                                        break;
                                    case 3:
                                        sObjectResult = CommonDataHelper.GetCourseName(ban.LimitTypeId) + "课程";
                                        banType = PkConditionType.禁排课程;
                                        strBanType = "课程禁排";
                                        break;
                                    case 4:
                                        sObjectResult = GetClassroomName(ban.LimitTypeId) + "教室";
                                        banType = PkConditionType.禁排教室;
                                        strBanType = "教室禁排";
                                        break;
                                }
                                model.AddPKSRIds(banType, PkSRIds);
                                model.AllPkConditionType.Add(banType);
                                model.PkConditionType = banType;
                                // Week 0 is passed because the ban row carries no week. Day, time
                                // type and section come from the ban, not from the lesson.
                                string sweekday = CommonHelper.DataHelper.FormatWeekPromptInfo(0, DAY, TimeType, KNOB, "{0}{1}第{2}节");
                                var newReason = String.Format(reason, sObjectResult, sweekday);
                                // dicInvalid is shared by both passes of this method, so a
                                // teaching class flagged in both passes collects every reason in
                                // one entry.
                                if (!dicInvalid.ContainsKey(model.TeachClassId))
                                {
                                    InvalidResultReason data = new InvalidResultReason();
                                    data.Lattic = cinfoItem;
                                    data.TeachClassId = model.TeachClassId;
                                    data.AddReason(newReason, cinfoItem.Week);
                                    data.AddNewReason(strBanType, cinfoItem.WeekDay, cinfoItem.Week, cinfoItem.Section, cinfoItem.TimeType);
                                    dicInvalid.Add(model.TeachClassId, data);
                                }
                                else
                                {
                                    InvalidResultReason data = dicInvalid[model.TeachClassId];
                                    data.AddReason(newReason, cinfoItem.Week);
                                    data.AddNewReason(strBanType, cinfoItem.WeekDay, cinfoItem.Week, cinfoItem.Section, cinfoItem.TimeType);
                                }
                            }
                        }

                }

            }
            //课程禁排通过课程对应的教学班匹配
            items = items.Where(n => n.LimitType == (int)ObjectTypeEnum.课程).ToList();
            foreach (var ban in items)
            {
                var LimitTypeId = ban.LimitTypeId;
                int DAY = ban.DAY;
                int KNOB = ban.KNOB;
                int TimeType = ban.TIME_TYPE;
                int LimitType = ban.LimitType;
                var infos = lists.Where(c => c.WeekDay == DAY && c.Section == KNOB && (int)c.TimeType == TimeType).ToList();
                var reason = @"'{0}'条件禁排'{1}'";
                if (infos.Count() > 0)
                {
                    foreach (var info in infos)
                    {
                        List<string> lstTeacherClassIDS = new List<string>();
                        if (!String.IsNullOrEmpty(ban.LimitTypeId))
                        {
                            // Only the first comma-separated id is used to look up teaching
                            // classes. The whole LimitTypeId is still passed to GetCourseName for
                            // the reason text.
                            string[] splitids = ban.LimitTypeId.Split(new char[] { ',' });

                            lstTeacherClassIDS = CommonDataHelper.GetTheacherClassIDS(splitids[0]);
                        }
                        bool isHaveTeacherClass = false;
                        foreach (string teacherClassID in lstTeacherClassIDS)
                        {
                            // This is a substring test on TeachClassId, not equality, so a
                            // teaching class id contained in a longer id also matches.
                            if (info.TeachClassId.Contains(teacherClassID))
                            {
                                isHaveTeacherClass = true;
                                break;
                            }

                        }
                        if (isHaveTeacherClass)
                        {
                            var doubleInfos = GetDoubleSchedule(lists, info);

                            var PkSRIds = doubleInfos.Select(item => item.ScheduleResultId).ToList();
                            foreach (CourseInfo cinfoItem in doubleInfos)
                            {
                                model = CreateNoConditionPKModel(cinfoItem);
                                if (model == null)
                                    continue;
                                // Every match in this pass is filed under 禁排课程, whatever the
                                // switch in the first pass would have chosen.
                                var banType = PkConditionType.禁排课程;
                                var strBanType = "课程禁排";
                                string sObjectResult = CommonDataHelper.GetCourseName(ban.LimitTypeId) + "课程";
                                model.AddPKSRIds(banType, PkSRIds);
                                model.AllPkConditionType.Add(banType);
                                model.PkConditionType = banType;
                                string sweekday = CommonHelper.DataHelper.FormatWeekPromptInfo(0, DAY, TimeType, KNOB, "{0}{1}第{2}节");
                                var newReason = String.Format(reason, sObjectResult, sweekday);
                                if (!dicInvalid.ContainsKey(model.TeachClassId))
                                {
                                    InvalidResultReason data = new InvalidResultReason();
                                    data.Lattic = cinfoItem;
                                    data.TeachClassId = model.TeachClassId;
                                    data.AddReason(newReason, cinfoItem.Week);
                                    data.AddNewReason(strBanType, cinfoItem.WeekDay, cinfoItem.Week, cinfoItem.Section, cinfoItem.TimeType);
                                    dicInvalid.Add(model.TeachClassId, data);
                                }
                                else
                                {
                                    InvalidResultReason data = dicInvalid[model.TeachClassId];
                                    data.AddReason(newReason, cinfoItem.Week);
                                    data.AddNewReason(strBanType, cinfoItem.WeekDay, cinfoItem.Week, cinfoItem.Section, cinfoItem.TimeType);
                                }
                            }
                        }
                    }
                }
            }
            // The merge happens once for both passes, so each model's final PkConditionType is the
            // one set by the last lesson processed for it.
            CombinResult(dicInvalid, false);
        }
        /// <summary>
        /// 获取同一分组同一时间的课程
        /// </summary>
        /// <param name="allCourse"></param>
        /// <param name="singleCourse"></param>
        /// <returns></returns>
        List<CourseInfo> GetDoubleSchedule(List<CourseInfo> allCourse, CourseInfo singleCourse)
        {
            List<CourseInfo> checkCourseInfos = new List<CourseInfo>();
            // Only non-single lessons can have partners. A single-class lesson is returned alone
            // without looking up its teaching class.
            if (singleCourse.TeachClassType != TeachClassTypeEnum.单班)
            {
                var t = CommonDataHelper.GetTeachClass(singleCourse.TeachClassId);
                if (t == null)
                {
                    // When the teaching class cannot be found, or has no PK_GROUP_ID, the lesson
                    // stands alone, just as a single-class lesson does.
                    checkCourseInfos.Add(singleCourse);
                }
                else
                {
                    string groupNo = t.PK_GROUP_ID;
                    if (string.IsNullOrEmpty(groupNo))
                    {
                        checkCourseInfos.Add(singleCourse);
                    }
                    else
                    {
                        // Every teaching class sharing the PK_GROUP_ID is a partner. A partner
                        // lesson must also match the week, weekday, section and time type.
                        var teachClassItem = CommonDataHelper.DicTeachClass.Select(n => n.Value).Where(item => item.PK_GROUP_ID == groupNo);
                        var classIds = teachClassItem.Select(item => item.ID).ToList();
                        // allCourse limits the result. Passing the in-domain list means grouped
                        // partners outside the domain are not flagged.
                        checkCourseInfos.AddRange(allCourse.Where(item => classIds.Contains(item.TeachClassId) && item.Week == singleCourse.Week && item.WeekDay == singleCourse.WeekDay && item.Section == singleCourse.Section && item.TimeType == singleCourse.TimeType));
                    }
                }
            }
            else
            {
                checkCourseInfos.Add(singleCourse);
            }

            return checkCourseInfos;
        }
        /// <summary>
        /// 教学进程禁排
        /// </summary>
        /// <param name="lists"></param>
        void GetWeekClandarBanNew(List<CourseInfo> lists) {

            var teachBans = PkConditionService.Instance.TeachingProcessBan;
            // No ban rows means nothing to check.
            if (teachBans==null||!teachBans.Any()) return;
            // Sorting by ACTIVITY_WEEK fixes the order in which ids are gathered. Lessons are
            // grouped again below, so the final week lists do not depend on this order.
            teachBans = teachBans.OrderBy(m => m.ACTIVITY_WEEK).ToList();
            var scheduleIds = new List<string>();
            foreach (var ban in teachBans)
            {

                // Rows with IsPk set are skipped. Only the remaining rows mark lessons.
                if (!ban.IsPk)
                {
                    var infos = lists.Where(item =>
                    {
                        // A lesson matches when it falls in the ban row's ACTIVITY_WEEK and its
                        // admin class ids include the row's TEACHING_ADMIN_CLASS_ID.
                        return item.Week == ban.ACTIVITY_WEEK && item.AdminClassIds.Contains(ban.TEACHING_ADMIN_CLASS_ID);
                    }).Select(item => item.ScheduleResultId).ToList();
                    if (infos.Any()) {
                        scheduleIds.AddRange(infos);
                    }
                }
            }
            // One lesson can match several ban rows, so the ids are deduplicated before grouping.
            scheduleIds = scheduleIds.Distinct().ToList();

            // Matched lessons are grouped by their single AdminClassId and then by teaching class.
            // A lesson with several admin classes appears only under its AdminClassId.
            var itemsAdminClass = lists.Where(item => scheduleIds.Contains(item.ScheduleResultId)).GroupBy
              (item => item.AdminClassId).Select(item => new { adminClassId = item.Key, items = item.OrderBy(it => it.Week) }).ToList();
            foreach (var item in itemsAdminClass) {
                var itemsize = item.items.GroupBy(it => it.TeachClassId).
                    Select(g => new
                    {
                        one= g.First(), weeks = g.Select(it => it.ScheduleResultId).Distinct().ToList(),
                        items= g.OrderBy(it => it.Week).Select(it => it.Week).Distinct().ToList(),
                        manys=g.ToList()
                    });
                foreach (var sitem in itemsize) {
                    // Example: weeks 3 and 5 give "第3周,5周教学进程禁排". That text is added both as a
                    // reason and as the type's text.
                    var strweek = "第" + String.Join(",", sitem.items.Select(week => $"{week}周")) + "教学进程禁排";
                    var itemNoCon = CreateNoConditionPKModel(sitem.one);
                    // Unlike the other rules, this one writes straight into the model and does not
                    // go through CombinResult.
                    if (itemNoCon == null) continue;
                    itemNoCon.AllPkConditionType.Add(PkConditionType.教学进程禁排);
                    itemNoCon.AddReasons(strweek);
                    itemNoCon.PkConditionType = PkConditionType.教学进程禁排;
                    if (itemNoCon.AllPkConditionTypesString.ContainsKey(itemNoCon.PkConditionType)) {
                        // When the same model is hit again, the week text is appended directly,
                        // with no separator.
                        itemNoCon.AllPkConditionTypesString[itemNoCon.PkConditionType] = itemNoCon.AllPkConditionTypesString[itemNoCon.PkConditionType]+ strweek;
                    }
                    else {
                        itemNoCon.AllPkConditionTypesString.Add(itemNoCon.PkConditionType, strweek);
                    }

                    if (itemNoCon.Weeks.ContainsKey(PkConditionType.教学进程禁排)) {
                        itemNoCon.Weeks[PkConditionType.教学进程禁排].AddRange(sitem.items);
                    } else {
                        // The items list itself is stored, so a later AddRange for this type
                        // extends that same list.
                        itemNoCon.Weeks.Add(PkConditionType.教学进程禁排, sitem.items);
                    }
                    List<string> scheduleResultids = new List<string>();

                    // The grouped partners of every offending lesson are collected, so deleting by
                    // this rule removes whole groups.
                    foreach (var cinfo in sitem.manys)
                    {
                        var doubleInfos = GetDoubleSchedule(lists, cinfo);
                        scheduleResultids.AddRange(doubleInfos.Select(id => id.ScheduleResultId));
                    }
                    if (itemNoCon.ScheduleResultIds.ContainsKey(PkConditionType.教学进程禁排))
                    {
                        itemNoCon.ScheduleResultIds[PkConditionType.教学进程禁排].AddRange(scheduleResultids);
                    }
                    else
                    {
                        itemNoCon.ScheduleResultIds.Add(PkConditionType.教学进程禁排, scheduleResultids);
                    }
                    itemNoCon.AddPKSRIds(PkConditionType.教学进程禁排, scheduleResultids);
                }

            }
        }

        /// <summary>
        /// 教学进程禁排检测
        /// </summary>
        /// <param name="lists"></param>
        public void GetWeekClandarBan(List<CourseInfo> lists)
        {
            var teachBans = PkConditionService.Instance.TeachingProcessBan;
            // The older teaching-process variant. It groups bans by admin class, keeps one lesson
            // per group as the key, and files the weeks under 每周最大排课节数. It merges nothing through
            // CombinResult.
            var item = teachBans.GroupBy(c => c.TEACHING_ADMIN_CLASS_ID);
            foreach (var itemArr in item)
            {
                PkResultItemModel itemNoCon = null;
                var bans = itemArr.ToList();
                List<int> weeks = new List<int>();
                CourseInfo one = null;
                foreach (var pitem in bans)
                {
                    if (!pitem.IsPk)
                    {
                        // Find returns the first lesson of that week for the admin class, so each
                        // ban row contributes at most one week.
                        var info = lists.Find(c => c.Week == pitem.ACTIVITY_WEEK && c.AdminClassIds.Contains(pitem.TEACHING_ADMIN_CLASS_ID));
                        if (info != null)
                        {
                            weeks.Add(info.Week);

                            // one ends as the last match across the group's rows, and only that
                            // lesson's teaching class receives the reason.
                            one = info;
                        }
                    }
                }
                if (weeks.Count > 0)
                {
                    weeks = weeks.Distinct().ToList();

                    weeks.Sort();
                    itemNoCon = CreateNoConditionPKModel(one);
                    if (itemNoCon != null)
                    {
                        // Example: weeks 3 and 5 give "教学进程禁排3周,5周".
                        var reasonStr = "教学进程禁排" + String.Join("周,", weeks) + "周";
                        itemNoCon.AllPkConditionType.Add(PkConditionType.每周最大排课节数);
                        itemNoCon.AddReasons(reasonStr);
                        itemNoCon.PkConditionType = PkConditionType.每周最大排课节数;
                        if (itemNoCon.Weeks.ContainsKey(PkConditionType.每周最大排课节数))
                        {
                            itemNoCon.Weeks[PkConditionType.每周最大排课节数].AddRange(weeks);
                        }
                        else
                        {
                            itemNoCon.Weeks.Add(PkConditionType.每周最大排课节数, weeks);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 互斥条件检测
        /// </summary>
        private void GetExcludeConflicatInfo(List<CourseInfo> lists, List<CourseInfo> adminItems)
        {
            List<PkScheduleLimitMutually> mutex = PkConditionService.Instance.MutuallyBan;
            // Throws if MutuallyBan is null. An empty list returns at once.
            if (mutex.Count < 1) return;
            // Lessons are grouped by these four properties, so each group holds exactly the
            // lessons sharing one slot in one week.
            string[] groups = { "Week", "WeekDay", "Section", "TimeType" };
            // The slot grouping is built once and reused for every exclusion rule.
            Dictionary<string, List<CourseInfo>> groupInfos = CommonHelper.DataHelper.GroupEntityRows2(lists, groups);
            var mutexReason = @"'{0}'与'{1}'互斥";
            foreach (var pitem in mutex)
            {
                var reason = "";
                // A LIMIT_TYPE other than teacher or classroom keeps 无效条件, an empty label and an
                // empty reason, but matching pairs are still recorded.
                var banType = PkConditionType.无效条件;
                var strBanType = string.Empty;
                switch (pitem.LIMIT_TYPE)
                {
                    case (int)ObjectTypeEnum.老师:
                        banType = PkConditionType.老师互斥;
                        strBanType = "教师互斥";
                        reason = String.Format(mutexReason, GetUserName(pitem.LIMIT_TYPE_A_ID), GetUserName(pitem.LIMIT_TYPE_B_ID));
                        break;
                    case (int)ObjectTypeEnum.教室:
                        banType = PkConditionType.教室互斥;
                        strBanType = "教室互斥";
                        reason = String.Format(mutexReason, GetClassroomName(pitem.LIMIT_TYPE_A_ID), GetClassroomName(pitem.LIMIT_TYPE_B_ID));
                        break;
                }
                // Each exclusion rule gets a fresh dictionary that is merged at the end of that
                // rule, so a later rule can change a model's final PkConditionType.
                Dictionary<string, InvalidResultReason> dicInvalid = new Dictionary<string, InvalidResultReason>();
                foreach (var dicItem in groupInfos)
                {

                    List<CourseInfo> mList = dicItem.Value;
                    var OneItem = mList;
                    // The two Find calls can return the same lesson when it holds both A and B.
                    var one = OneItem.Find(c => c.ObjectIds.Contains(pitem.LIMIT_TYPE_A_ID));
                    var TwoItem = mList;
                    var same = TwoItem.Find(c => c.ObjectIds.Contains(pitem.LIMIT_TYPE_B_ID));
                    // A slot is flagged only when both sides are present. A slot holding only side
                    // A or only side B is left alone.
                    if (one != null && same != null)
                    {
                        PkResultItemModel model = null;
                        InvalidResultReason data = null;
                        // Each side is flagged only when its teaching class is in the domain. If
                        // side B is out of the domain, the rest of that slot is skipped after side
                        // A has already been recorded.
                        if (CommonDataHelper.IsInDomain(one.TeachClassId))
                        {
                            // The pair was found in the full list, but partners are searched only
                            // among in-domain lessons, so out-of-domain partners are not flagged.
                            var doubleInfos = GetDoubleSchedule(adminItems, one);
                            var PkSRIds = doubleInfos.Select(item => item.ScheduleResultId).ToList();
                            foreach (CourseInfo cinfoItem in doubleInfos)
                            {
                                model = CreateNoConditionPKModel(cinfoItem);
                                if (model == null)
                                    continue;
                                if (model.ScheduleResultIds.ContainsKey(banType))
                                {
                                    model.ScheduleResultIds[banType].AddRange(PkSRIds);
                                }
                                else
                                {
                                    model.ScheduleResultIds.Add(banType, PkSRIds);
                                }
                                model.AddPKSRIds(banType, PkSRIds);
                                model.AllPkConditionType.Add(banType);
                                model.PkConditionType = banType;

                                if (!dicInvalid.ContainsKey(cinfoItem.TeachClassId))
                                {
                                    data = new InvalidResultReason();
                                    data.Lattic = cinfoItem;
                                    data.TeachClassId = cinfoItem.TeachClassId;
                                    dicInvalid.Add(cinfoItem.TeachClassId, data);
                                }
                                else
                                {
                                    data = dicInvalid[cinfoItem.TeachClassId];
                                }
                                data.AddReason(reason, cinfoItem.Week);
                                data.AddNewReason(strBanType, cinfoItem.WeekDay, cinfoItem.Week, cinfoItem.Section, cinfoItem.TimeType);
                            }
                        }
                        // The same steps are repeated for side B. If one lesson holds both ids, it
                        // is recorded twice with the same reason.
                        if (CommonDataHelper.IsInDomain(same.TeachClassId))
                        {
                            var doubleInfos = GetDoubleSchedule(adminItems, same);
                            var PkSRIds = doubleInfos.Select(item => item.ScheduleResultId).ToList();
                            foreach (CourseInfo cinfoItem in doubleInfos)
                            {
                                model = CreateNoConditionPKModel(cinfoItem);
                                if (model == null)
                                    continue;
                                model.AddPKSRIds(banType, PkSRIds);
                                model.AllPkConditionType.Add(banType);
                                model.PkConditionType = banType;
                                model.AddPKSRIds(banType, PkSRIds);
                                if (!dicInvalid.ContainsKey(cinfoItem.TeachClassId))
                                {
                                    data = new InvalidResultReason();
                                    data.Lattic = cinfoItem;
                                    data.TeachClassId = cinfoItem.TeachClassId;
                                    dicInvalid.Add(cinfoItem.TeachClassId, data);
                                }
                                else
                                {
                                    data = dicInvalid[cinfoItem.TeachClassId];
                                }
                                data.AddReason(reason, cinfoItem.Week);
                                data.AddNewReason(strBanType, cinfoItem.WeekDay, cinfoItem.Week, cinfoItem.Section, cinfoItem.TimeType);
                            }
                        }
                        else
                        {
                            Console.WriteLine("#812 互斥，双方不在管理域内#");
                            continue;
                        }
                    }

                }
                CombinResult(dicInvalid, false);
            }
        }

        /// <summary>
        /// Preferred slots per teacher. Within a week, when the teacher's lessons miss at least one
        /// preferred slot and at least one lesson lies outside the preferred slots, those outside
        /// lessons are flagged once for each unmet slot.
        /// </summary>
        private void GetPriorityByPKResultNew(List<CourseInfo> lists, List<CourseInfo> adminItems)
        {
            // Preferred slots are read straight from PkConditionDao for the current term, not from
            // the PkConditionService caches the other rules use.
            IEnumerable<PkScheduleLimitPrioritySlotsMiddle> items = PkConditionDao.GetPkScheduleLimitPrioritySlotsMiddle(CommonConst.TermId);
            if (items == null || !items.Any()) return;
            // Rows are grouped by LimitTypeId, so each group holds one teacher's full set of
            // preferred slots.
            var tt = items.GroupBy(c => c.LimitTypeId);
            Dictionary<string, InvalidResultReason> dicInvalid = new Dictionary<string, InvalidResultReason>();


            foreach (var cobj in tt)
            {
                var item = cobj.ToList();
                // The teacher's lessons are those whose TeacherId contains the key. They are
                // grouped by week and tested one week at a time.
                var items2 = lists.Where(m => m.TeacherId.Contains(cobj.Key)).ToList().GroupBy(m => m.Week).Select(g => g);
                foreach (var gitems in items2)
                {
                    var week = gitems.Key;
                    var singleCourseInfos = gitems.ToList();
                    var found = false;
                    foreach (var fitem in item)
                    {

                        // found stays true only if every preferred slot holds a lesson that week.
                        // The first empty slot stops the loop.
                        found = singleCourseInfos.Exists(m => m.WeekDay == fitem.DAY && (int)m.TimeType == fitem.TIME_TYPE && m.Section == fitem.KNOB);
                        // An empty preferred slot list would leave found false. The items come
                        // from GroupBy, though, so each group has at least one row.
                        if (!found) break;
                    }
                    //存在失败
                    if (!found)
                    {
                        var timeBreakFound = false;
                        foreach (var fitem in item)
                        {

                            // True as soon as any lesson that week sits outside this preferred
                            // slot.
                            timeBreakFound = singleCourseInfos.Exists(m => m.WeekDay != fitem.DAY || (int)m.TimeType != fitem.TIME_TYPE || m.Section != fitem.KNOB);
                            if (timeBreakFound) break;
                        }
                        if (timeBreakFound)
                        {


                            // courseInfos collects the lessons that fill a preferred slot, and
                            // legalItems the slots that are filled. Both are used for the two
                            // Except calls below.
                            List<CourseInfo> courseInfos = new List<CourseInfo>();
                            List<PkScheduleLimitPrioritySlotsMiddle> legalItems = new List<PkScheduleLimitPrioritySlotsMiddle>();
                            foreach (var fitem in item)
                            {
                                var founds = singleCourseInfos.Where(m => m.WeekDay == fitem.DAY && (int)m.TimeType == fitem.TIME_TYPE && m.Section == fitem.KNOB).ToList();
                                if (founds.Any())
                                {
                                    courseInfos.AddRange(founds);
                                    legalItems.Add(fitem);
                                }

                            }
                            // Lessons outside every preferred slot, and the preferred slots that
                            // no lesson fills. Both must be non-empty for anything to be flagged.
                            var unLeafCourse = singleCourseInfos.Except(courseInfos).ToList();
                            var unLeaxLimit = item.Except(legalItems).ToList();
                            // Example: preferred slots Monday section 1 and Tuesday section 1,
                            // with lessons on Monday section 1 and Wednesday section 3. Tuesday is
                            // unmet and Wednesday lies outside, so the Wednesday lesson and its
                            // group get a reason naming Tuesday section 1.
                            if (unLeafCourse.Any() && unLeaxLimit.Any())
                            {
                                foreach (var unlf in unLeafCourse)
                                {
                                    // Only in-domain lessons are flagged. Lessons outside the
                                    // domain still count when deciding which slots are filled.
                                    if (CommonConst.DomainDic.ContainsKey(unlf.TeachClassId))
                                    {
                                        var doubleInfos = GetDoubleSchedule(adminItems, unlf);
                                        var PkSRIds = doubleInfos.Select(m => m.ScheduleResultId).ToList();
                                        foreach (CourseInfo cinfoItem in doubleInfos)
                                        {
                                            foreach (var fitem in unLeaxLimit)
                                            {
                                                var clsssName = string.Empty;
                                                var sweekdayReason = CommonHelper.DataHelper.FormatWeekPromptInfo(0, fitem.DAY, fitem.TIME_TYPE, fitem.KNOB, "{0}{1}第{2}节");
                                                var reason = $"'{GetUserName(fitem.LimitTypeId)}'老师不满足'{sweekdayReason}'优先排条件";
                                                // The model is fetched again for each unmet slot, so
                                                // its AllPkConditionType gains 优先排 once per unmet
                                                // slot.
                                                var model = CreateNoConditionPKModel(cinfoItem);
                                                if (model == null)
                                                    continue;
                                                model.PkConditionType = PkConditionType.优先排;
                                                clsssName = "优先排";
                                                model.AllPkConditionType.Add(model.PkConditionType);
                                                model.AddPKSRIds(PkConditionType.优先排, PkSRIds);
                                                if (!dicInvalid.ContainsKey(cinfoItem.TeachClassId))
                                                {
                                                    InvalidResultReason data = new InvalidResultReason();
                                                    data.Lattic = cinfoItem;
                                                    dicInvalid.Add(cinfoItem.TeachClassId, data);
                                                    // AddNewReason records the flagged lesson's own
                                                    // slot, while the reason text names the unmet
                                                    // preferred slot. The week passed to AddReason is
                                                    // the week of the group.
                                                    data.AddNewReason(clsssName, unlf.WeekDay, unlf.Week, unlf.Section, unlf.TimeType);
                                                    data.AddReason(reason, week);
                                                }
                                                else
                                                {
                                                    var data = dicInvalid[cinfoItem.TeachClassId];
                                                    data.AddReason(reason, week);
                                                    data.AddNewReason(clsssName, unlf.WeekDay, unlf.Week, unlf.Section, unlf.TimeType);
                                                }
                                            }
                                        }
                                    }

                                }


                            }
                        }
                    }
                }
            }
            CombinResult(dicInvalid, false);

        }


        /// <summary>
        /// 优先排检测
        /// </summary>
        /// <returns></returns>
        public void GetPriorityByPKResult(List<CourseInfo> lists)
        {
            IEnumerable<PkScheduleLimitPrioritySlotsMiddle> items = PkConditionDao.GetPkScheduleLimitPrioritySlotsMiddle(CommonConst.TermId);
            if (items == null || items.Count() < 1) return;

            var arrangedOrg = PkConditionService.Instance.PkSubsection;

            var tt = items.GroupBy(c => c.LimitTypeId);
            var reason = "";
            Dictionary<string, InvalidResultReason> dicInvalid = new Dictionary<string, InvalidResultReason>();
            foreach (var cobj in tt)
            {

                var item = cobj.ToList();
                foreach (var litem in item)
                {
                    // dicInvalid is renewed for each preferred slot and merged right after, so
                    // entries never pile up across slots.
                    dicInvalid = new Dictionary<string, InvalidResultReason>();

                    string reasonSer = CommonHelper.DataHelper.FormatWeekPromptInfo(0, litem.DAY, litem.TIME_TYPE, litem.KNOB, "{0}{1}第{2}节");
                    var infos = lists.Where(c => litem.DAY == c.WeekDay && litem.KNOB == c.Section && litem.TIME_TYPE == (int)c.TimeType);
                    // Subsections where the teacher is the main or the assistant teacher are
                    // matched by substring on the id strings.
                    var teachItems = arrangedOrg.FindAll(c => c.MAJOR_TEA_ID_STR.Contains(litem.LimitTypeId) || c.ADJUVANT_TEA_ID_STR.Contains(litem.LimitTypeId));
                    foreach (var pitem in teachItems)
                    {

                        var curWeek = pitem.WEEK_BEGIN;
                        // Every week from WEEK_BEGIN to WEEK_END inclusive is tested. A week in
                        // which the teaching class has no lesson of this teacher in the preferred
                        // slot gets a reason.
                        while (curWeek <= pitem.WEEK_END)
                        {
                            // objItem is any lesson of this teacher in the teaching class, not
                            // tied to curWeek. It serves as Lattic and keys the model.
                            var objItem = lists.Find(c => c.TeacherId.Contains(litem.LimitTypeId) && c.TeachClassId == pitem.PK_TEACH_CLASS_ID);
                            if (objItem != null)
                            {
                                var weekItem = infos.FirstOrDefault(c => c.Week == curWeek && c.TeachClassId == pitem.PK_TEACH_CLASS_ID && c.ObjectIds.Contains(litem.LimitTypeId));
                                reason = string.Format("'{0}'老师不满足'{1}'优先排条件", GetUserName(litem.LimitTypeId), reasonSer);
                                if (weekItem == null)
                                {
                                    InvalidResultReason data;
                                    if (!dicInvalid.ContainsKey(pitem.PK_TEACH_CLASS_ID))
                                    {
                                        data = new InvalidResultReason();
                                        data.Lattic = objItem;
                                        dicInvalid.Add(pitem.PK_TEACH_CLASS_ID, data);
                                        data.AddReason(reason, curWeek);
                                        // Day and section 0 with 整节 are passed because this reason
                                        // applies to a whole week rather than to one slot.
                                        data.AddNewReason("优先排", 0, curWeek, 0, TimeTypeEnum.整节);
                                    }
                                    else
                                    {
                                        data = dicInvalid[pitem.PK_TEACH_CLASS_ID];
                                        data.AddReason(reason, curWeek);
                                        data.AddNewReason("优先排", 0, curWeek, 0, TimeTypeEnum.整节);
                                    }
                                }
                                // CreateNoConditionPKModel is dereferenced without a null check
                                // here.
                                var itemNoCon = CreateNoConditionPKModel(objItem);
                                itemNoCon.PkConditionType = PkConditionType.优先排;
                                itemNoCon.AllPkConditionType.Add(itemNoCon.PkConditionType);
                            }
                            curWeek++;
                        }
                    }
                    CombinResult(dicInvalid, false);
                }



            }
        }

        /// <summary>
        /// Teacher distribution rules. The first pass checks daily lesson limits
        /// (EVERY_DAY_MAX_SLOTS) and cross-campus gaps (CROSS_AREA_DAYS). The second pass applies
        /// DISTRIBUTE_TYPE 1 or 2 day-spread rules for teachers. A rule with both limits at or
        /// below 0 is skipped in the first pass.
        /// </summary>
        public void GetDistributionByPKResultNew(string termId, List<CourseInfo> lists, List<CourseInfo> adminItems)
        {
            IEnumerable<PkScheduleLimitDistribute> items = PkConditionDao.GetPkScheduleLimitDistribute(termId);
            if (items == null || !items.Any()) return;

            Dictionary<string, InvalidResultReason> dictInvalideKecheng = new Dictionary<string, InvalidResultReason>();
            Dictionary<string, InvalidResultReason> dictInvalideJiaoshi = new Dictionary<string, InvalidResultReason>();
            Dictionary<string, InvalidResultReason> dictInvalidWeekKeChengJiaoShi = new Dictionary<string, InvalidResultReason>();
            Dictionary<string, InvalidResultReason> dictInvalidWeekKeChengJiaoShiSample = new Dictionary<string, InvalidResultReason>();
            Dictionary<string, InvalidResultReason> dictInvalidWeekKeChengJianrenWuSample = new Dictionary<string, InvalidResultReason>();
            foreach (var dirtribut in items)
            {
                if (dirtribut.EVERY_DAY_MAX_SLOTS <= 0 && dirtribut.CROSS_AREA_DAYS <= 0) continue;
                // The first pass does not check LIMIT_TYPE. Any rule whose LIMIT_TYPE_ID occurs in
                // a lesson's TeacherId is applied to that lesson.
                var infos = lists.Where(n => n.TeacherId.Contains(dirtribut.LIMIT_TYPE_ID)).ToList();
                // Lessons are grouped per week, so both the daily limit and the cross-campus test
                // compare lessons only within one week.
                var groupInfos = infos.OrderBy(item => item.Week).ThenBy(item => item.WeekDay).GroupBy(item => item.Week).
                        Select(g => g).ToList();
                if (!groupInfos.Any()) continue;
                string reason;
                if (dirtribut.EVERY_DAY_MAX_SLOTS > 0)
                {
                    reason = GetUserName(dirtribut.LIMIT_TYPE_ID) + "老师,每天上课超出" + dirtribut.EVERY_DAY_MAX_SLOTS + "节限制";
                    foreach (var cinfos in groupInfos)
                    {
                        // Counts raw lessons per weekday, so a grouped lesson counts once for each
                        // row. For example, a limit of 4 with 5 rows on Monday flags all 5.
                        var cgroupInfos = cinfos.ToLookup(m => m.WeekDay).ToList();

                        foreach (var cgitems_ in cgroupInfos)
                        {
                            if (cgitems_.Count() > dirtribut.EVERY_DAY_MAX_SLOTS)
                            {
                                foreach (var cg in cgitems_)
                                {
                                    // lists holds all lessons, so out-of-domain lessons count
                                    // toward the daily total. CombinValue only flags those also
                                    // present in adminItems.
                                    CombinValue(adminItems, cg, reason, PkConditionType.日课时数限制, dictInvalideKecheng);
                                }
                                
                            }
                        }
                    }
                }


                // The cross-campus check applies only to teacher rules. Lessons whose campus
                // cannot be found are dropped first, so they never count as being on a different
                // campus.
                if ((dirtribut.CROSS_AREA_DAYS > 0) && dirtribut.LIMIT_TYPE==(int)ObjectTypeEnum.老师)
                {
                    reason = GetUserName(dirtribut.LIMIT_TYPE_ID) + "老师,跨校区任课间隔要求不满足" + dirtribut.CROSS_AREA_DAYS + "天";
                    //判断两个课间隔和所在校区是否符合
                    List<CourseInfo> OutCourse = new List<CourseInfo>();
                    foreach (var cinfos in groupInfos)
                    {
                        // Each week is sorted by weekday, time type and section before the campus
                        // test, although the test itself compares every pair.
                        List<CourseInfo> scourse = cinfos.OrderBy(item => item.WeekDay).ThenBy(item => item.TimeType).ThenBy(item => item.Section).ToList();
                        scourse = scourse.Where(n => !String.IsNullOrEmpty(GetOrgNo(n))).ToList();
                        foreach (var courseInfo in scourse)
                        {
                            // A lesson is flagged when another lesson that week is on a different
                            // campus and too close in time. In SumAreaTime, true means too close.
                            // The lesson must also be in the domain.
                            if (scourse.Where(n => SumAreaTime(courseInfo, n, dirtribut.CROSS_AREA_DAYS) == true)
                            .ToList().Where(n => n != courseInfo && GetOrgNo(n) != GetOrgNo(courseInfo)).Count() > 0 &&
                             CommonConst.DomainDic.ContainsKey(courseInfo.TeachClassId))
                            {
                                OutCourse.Add(courseInfo);
                            }
                        }
                    }
                    // A lesson is added once per week group in which it qualifies. CombinValue
                    // records it under 跨区的无效 together with its group partners.
                    foreach (CourseInfo cg in OutCourse)
                    {
                        CombinValue(adminItems, cg, reason, PkConditionType.跨区的无效, dictInvalidWeekKeChengJianrenWuSample);
                    }
                }
            }

            //以下为老师课程分布判断
            var itemsAfter = items.Where(M => M.LIMIT_TYPE == (int)ObjectTypeEnum.老师).ToList();
            foreach (var dirtribut in itemsAfter)
            {
                // A rule with neither IS_EVERY_DAY nor IS_ALL_WEEKS set imposes no spread and is
                // skipped.
                if (!dirtribut.IS_EVERY_DAY && !dirtribut.IS_ALL_WEEKS) continue;
                var infos = lists.Where(n => n.TeacherId.Contains(dirtribut.LIMIT_TYPE_ID)).ToList();
                var groupInfos = infos.OrderBy(item => item.Week).ThenBy(item => item.WeekDay).GroupBy(item => item.Week).
                    Select(g => g).ToList();
                if (!groupInfos.Any()) continue;
                // DISTRIBUTE_TYPE 1 and 2 run the same branches and differ only in the last
                // argument to CourseAverageReview. Any other value does nothing.
                switch (dirtribut.DISTRIBUTE_TYPE)
                {
                    case 1:
                        if (dirtribut.IS_EVERY_DAY && dirtribut.IS_ALL_WEEKS)
                        {
                            foreach (var cinfos in groupInfos)
                            {
                                // Days are ordered so the consecutive-day test sees weekdays in
                                // sequence.
                                var cgroupInfos = cinfos.ToLookup(m => m.WeekDay).OrderBy(M => M.Key).ToList();
                                var cgroupSize = cgroupInfos.Count();
                                var index = 0;
                                foreach (var cgitems in cgroupInfos)
                                {
                                    // CourseAverageReview gets the day's lessons with their count,
                                    // and its result alone decides whether the day passes the
                                    // average test.
                                    var adminResult = CommonDataHelper.CourseAverageReview(cgitems, cgitems.Count(), true);
                                    if (!adminResult)
                                    {
                                        foreach (var cginfo in cgitems)
                                        {
                                            CombinValue(adminItems, cginfo, "课程分布不满足", PkConditionType.课程分布, dictInvalideJiaoshi);
                                        }
                                        // A day failing the average test is flagged and also
                                        // skipped for the adjacency test, so the chain index does
                                        // not move past it.
                                        continue;
                                    }

                                    // index 0 means no day has been seen yet, and the first day
                                    // only seeds it. Later days must follow the previous one
                                    // exactly. For example, days 1, 2 and 4 flag day 4 (4 − 2 =
                                    // 2), and index stays at 2.
                                    if (index == 0)
                                    {
                                        index = cgitems.Key;
                                        continue;
                                    }
                                    else
                                    {
                                        int value = 100;
                                        // WeekDay is already an integer, so TryParse of its string
                                        // succeeds and the initial 100 is always overwritten.
                                        int.TryParse(cgitems.Key.ToString(), out value);
                                        if (value - index == 1)
                                        {
                                            index = value;
                                            continue;
                                        }
                                        else
                                        {

                                            foreach (var cginfo in cgitems)
                                            {
                                                CombinValue(adminItems, cginfo, "课程分布不满足", PkConditionType.课程分布, dictInvalideJiaoshi);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (dirtribut.IS_EVERY_DAY && !dirtribut.IS_ALL_WEEKS)
                        {

                            foreach (var cinfos in groupInfos)
                            {
                                var cgroupInfos = cinfos.ToLookup(m => m.WeekDay).ToList();
                                var cgroupSize = cgroupInfos.Count();
                                foreach (var cgitems in cgroupInfos)
                                {
                                    var adminResult = CommonDataHelper.CourseAverageReview(cgitems, cgroupSize, true);
                                    if (!adminResult)
                                    {
                                        foreach (var cs in cgitems)
                                        {
                                            CombinValue(adminItems, cs, "课程分布不满足", PkConditionType.课程分布, dictInvalideJiaoshi);

                                        }
                                    }
                                }

                            }
                        }
                        else
                        {

                            foreach (var cinfos in groupInfos)
                            {
                                var cgroupInfos = cinfos.ToLookup(m => m.WeekDay).OrderBy(M => M.Key).ToList();
                                var index = 0;
                                foreach (var cgitems in cgroupInfos)
                                {
                                    if (index == 0)
                                    {
                                        index = cgitems.Key;
                                        continue;
                                    }
                                    int value = 100;
                                    int.TryParse(cgitems.Key.ToString(), out value);
                                    if (value - index == 1)
                                    {
                                        index = value;
                                        continue;
                                    }
                                    foreach (var cginfo in cgitems)
                                    {
                                        CombinValue(adminItems, cginfo, "课程分布不满足", PkConditionType.课程分布, dictInvalidWeekKeChengJiaoShiSample);
                                    }
                                }

                            }
                        }
                        break;
                    case 2:
                        if (dirtribut.IS_EVERY_DAY && dirtribut.IS_ALL_WEEKS)
                        {
                            foreach (var cinfos in groupInfos)
                            {
                                var cgroupInfos = cinfos.ToLookup(m => m.WeekDay).OrderBy(M => M.Key).ToList();
                                var cgroupSize = cgroupInfos.Count();
                                var index = 0;
                                foreach (var cgitems in cgroupInfos)
                                {
                                    var adminResult = CommonDataHelper.CourseAverageReview(cgitems, cgitems.Count(), false);
                                    if (!adminResult)
                                    {
                                        foreach (var cginfo in cgitems)
                                        {
                                            CombinValue(adminItems, cginfo, "课程分布不满足", PkConditionType.课程分布, dictInvalideJiaoshi);
                                        }
                                        continue;
                                    }

                                    if (index == 0)
                                    {
                                        index = cgitems.Key;
                                        continue;
                                    }
                                    int value = 100;
                                    int.TryParse(cgitems.Key.ToString(), out value);
                                    if (value - index == 1)
                                    {
                                        index = value;
                                        continue;
                                    }
                                    foreach (var cginfo in cgitems)
                                    {
                                        CombinValue(adminItems, cginfo, "课程分布不满足", PkConditionType.课程分布, dictInvalideJiaoshi);
                                    }
                                }
                            }
                        }
                        else if (dirtribut.IS_EVERY_DAY && !dirtribut.IS_ALL_WEEKS)
                        {
                            foreach (var cinfos in groupInfos)
                            {
                                var cgroupInfos = cinfos.ToLookup(m => m.WeekDay).ToList();
                                var cgroupSize = cgroupInfos.Count();
                                foreach (var cgitems in cgroupInfos)
                                {
                                    var adminResult = CommonDataHelper.CourseAverageReview(cgitems, cgroupSize, false);
                                    if (!adminResult)
                                    {
                                        foreach (var cs in cgitems)
                                        {
                                            CombinValue(adminItems, cs, "课程分布不满足", PkConditionType.课程分布, dictInvalideJiaoshi);
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            foreach (var cinfos in groupInfos)
                            {
                                var cgroupInfos = cinfos.ToLookup(m => m.WeekDay).OrderBy(M => M.Key).ToList();
                                var index = 0;
                                foreach (var cgitems in cgroupInfos)
                                {
                                    if (index == 0)
                                    {
                                        index = cgitems.Key;
                                        continue;
                                    }
                                    int value = 100;
                                    int.TryParse(cgitems.Key.ToString(), out value);
                                    if (value - index == 1)
                                    {
                                        index = value;
                                        continue;
                                    }
                                    foreach (var cginfo in cgitems)
                                    {
                                        CombinValue(adminItems, cginfo, "课程分布不满足", PkConditionType.课程分布, dictInvalidWeekKeChengJiaoShiSample);
                                    }
                                }
                            }
                        }
                        break;
                }


            }
            // The dictionaries are merged in this order, which decides the final PkConditionType
            // on models hit by several rules.
            CombinResult(dictInvalidWeekKeChengJianrenWuSample, false);
            CombinResult(dictInvalideKecheng, false);
            CombinResult(dictInvalideJiaoshi, false);
            CombinResult(dictInvalidWeekKeChengJiaoShi, false);
            CombinResult(dictInvalidWeekKeChengJiaoShiSample, false);
        }
        /// <summary>
        /// 计算时间区间是否在区域内
        /// </summary>
        /// <param name="courseInfo"></param>
        /// <param name="targetCourseInfo"></param>
        /// <param name="areaDay"></param>
        /// <returns></returns>
        bool SumAreaTime(CourseInfo courseInfo, CourseInfo targetCourseInfo, double areaDay)
        {
            
            // A lesson is never compared with itself.
            if (courseInfo.ScheduleResultId == targetCourseInfo.ScheduleResultId)
            {
                return false;
            }
            
            // Any TimeType other than 整节 sits half a day later. Example: Tuesday 整节 is 2, and a
            // Tuesday lesson of another time type is 2.5.
            var findData= courseInfo.WeekDay + (courseInfo.TimeType == TimeTypeEnum.整节 ? 0 : 0.5);
            var findTarget = targetCourseInfo.WeekDay + (targetCourseInfo.TimeType == TimeTypeEnum.整节 ? 0 : 0.5);
            // Two lessons at the same position count as too close whatever areaDay is.
            if (findData == findTarget)
            {
                return true;
            }
            // Example with areaDay 2: positions 3 and 1.5 are 1.5 apart, which is below 2, so the
            // result is true. Positions 4 and 1 are 3 apart, so the result is false. A gap exactly
            // equal to areaDay is not too close.
            if (findData - findTarget < areaDay && findData - findTarget > 0)
            {
                return true;
            }
            if (findTarget - findData < areaDay && findTarget - findData > 0)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Campus of a lesson. Online lessons take the platform organisation of their teaching
        /// class, cached per TeachClassId in dictOrg. An empty result is cached as well, so a
        /// missing organisation is not looked up again. Other lessons take the first room's OrgNo,
        /// or null when no room resolves.
        /// </summary>
        string GetOrgNo(CourseInfo info)
        {
            string result = string.Empty;
            if (info.ClassRoomType == ClassRoomTypeEnum.线上)
            {
                // The cache is consulted only for online lessons. In-person lessons are resolved
                // through their rooms on every call.
                if (dictOrg.ContainsKey(info.TeachClassId))
                {
                    result = dictOrg[info.TeachClassId];
                }
                else
                {                   
                    PkTeachClass teachClassInfo = CommonDataHelper.GetTeachClass(info.TeachClassId);
                    if (teachClassInfo != null)
                    {
                        var platFormOrg = daoMiddleCourse.GetSchoolOrgBy(teachClassInfo.PLATFORM_SYS_ORG_NO);
                        if (platFormOrg != null)
                        {
                            result = platFormOrg.ORG_NO;
                        }
                    }
                    dictOrg[info.TeachClassId] = result;
                }
            }
            else
            {
                // An in-person lesson's campus is its first resolvable room's OrgNo. With no
                // resolvable room the result is null, and the cross-campus filter then drops the
                // lesson.
                List<string> list = GetOrgByClassRoom(info.ClassRoomId);
                result = list.FirstOrDefault();
            }
            return result;
        }
        /// <summary>
        /// 按同组课程合并无效结果
        /// </summary>
        /// <param name="adminItems"></param>
        /// <param name="item"></param>
        /// <param name="reson"></param>
        /// <param name="conditionType"></param>
        /// <param name="dict"></param>
        void CombinValue(List<CourseInfo> adminItems, CourseInfo item, string reson, PkConditionType conditionType, Dictionary<string, InvalidResultReason> dict)
        {
            // Only lessons found in adminItems by ScheduleResultId are flagged. The callers pass
            // the in-domain list, so other lessons are silently ignored.
            var existsInfo = adminItems.Exists(m => m.ScheduleResultId == item.ScheduleResultId);
            if (!existsInfo)
            {
                return;
            }
            {

                // Every partner gets the same id list, both through AddPKSRIds and in
                // ScheduleResultIds under conditionType.
                List<CourseInfo> allInfos = GetDoubleSchedule(adminItems, item);
                var sri = allInfos.Select(m => m.ScheduleResultId).ToList();
                foreach (var info in allInfos)
                {
                    var model = CreateNoConditionPKModel(info);

                    if (model == null) continue;
                    model.PkConditionType = conditionType;
                    model.AllPkConditionType.Add(model.PkConditionType);
                    model.AddPKSRIds(conditionType, sri);
                    if(model.ScheduleResultIds.ContainsKey(conditionType))
                    {
                        model.ScheduleResultIds[conditionType].AddRange(sri);
                    }
                    else
                    {
                        model.ScheduleResultIds.Add(conditionType, sri);
                    }
                    // The first partner seen for each teaching class becomes that entry's Lattic,
                    // and later partners only add reasons and weeks.
                    if (!dict.ContainsKey(info.TeachClassId))
                    {
                        InvalidResultReason data = new InvalidResultReason();
                        data.Lattic = info;

                        data.AddReason(reson, info.Week);
                        // The same text is used as the full reason and as the short label.
                        data.AddNewReason(reson, info.WeekDay, info.Week, info.Section, info.TimeType);
                        dict.Add(info.TeachClassId, data);
                    }
                    else
                    {
                        InvalidResultReason data = dict[info.TeachClassId];
                        data.AddReason(reson, info.Week);
                        data.AddNewReason(reson, info.WeekDay, info.Week, info.Section, info.TimeType);
                    }

                }

            }
        }



        public void GetDistributionByPKResult(string termId, List<CourseInfo> lists, List<CourseInfo> adminItems)
        {
            IEnumerable<PkScheduleLimitDistribute> items = PkConditionDao.GetPkScheduleLimitDistribute(termId);
            if (items == null || items.Count() < 1) return;


            Dictionary<string, InvalidResultReason> dictInvalideKecheng = new Dictionary<string, InvalidResultReason>();
            Dictionary<string, InvalidResultReason> dictInvalideJiaoshi = new Dictionary<string, InvalidResultReason>();

            foreach (var dirtribut in items)
            {
                // isOdd is true when CROSS_AREA_DAYS is an odd multiple of half a day. For
                // example, 1.5 gives 3, which is odd, so half-day offsets are applied. A value of
                // 2 gives 4, which is even, so whole weekdays are compared.
                bool isOdd = ((dirtribut.CROSS_AREA_DAYS / 0.5) % 2) == 0 ? false : true;

                var teachName = GetUserName(dirtribut.LIMIT_TYPE_ID);

                // Teachers with no subsection are skipped with a console note before their lessons
                // are looked at.
                var teachItems = PkConditionService.Instance.PkSubsection.Where(c => c.MAJOR_TEA_ID_STR.Contains(dirtribut.LIMIT_TYPE_ID) ||
               c.ADJUVANT_TEA_ID_STR.Contains(dirtribut.LIMIT_TYPE_ID));
                if (teachItems.Count() < 1) {
                    Console.WriteLine("分布条件检测#1#,老师未任课#936## id="+dirtribut.LIMIT_TYPE_ID);
                    continue;
                }

                var infos = lists.Where(n => n.TeacherId.Contains(dirtribut.LIMIT_TYPE_ID)).ToList();
                if (infos.Count() < 1)
                { 
                    Console.WriteLine("分布条件检测#2#,在管理域内，但该老师无排课结果#943## id=" + dirtribut.LIMIT_TYPE_ID);
                    continue;
                }
             
                var groupInfos = infos.GroupBy(p => p.Week);
                foreach(var cobj_ in groupInfos)
                {
                    var week_= cobj_.Key;
                    var sigleInfo = cobj_.ToList();
                    // A single lesson in a week cannot break a daily limit or a gap, so that week
                    // is skipped.
                    if (sigleInfo.Count < 2)
                    {
                        continue;
                    }
                    // Lessons are merged per week, so a grouped lesson counts once against the
                    // daily limit, while the 项目 lessons below are counted separately from the raw
                    // list.
                    var singleCourseInfos= ManualScheduleService.Instance.ConvertCourseInfoBy(sigleInfo);

                    var groupInfos2 = sigleInfo.Where(c => c.TeachClassType == TeachClassTypeEnum.项目);
                    if (dirtribut.EVERY_DAY_MAX_SLOTS>0)
                    {
                        // Weekdays 1 to CommonConst.LoopDays inclusive are tested. A weekday
                        // outside that range is never counted.
                        for (var i=1;i<= CommonConst.LoopDays; i++)
                        {
                            var pkTimeInfos = singleCourseInfos.Where(c => c.WeekDay == i);
                            var oneCount = pkTimeInfos.Count();
                            // 项目 lessons are counted again next to the merged lessons when
                            // comparing against the daily limit.
                            var twoCount = groupInfos2.Where(c => c.WeekDay == i).Count();
                            if (oneCount + twoCount > dirtribut.EVERY_DAY_MAX_SLOTS)
                            {
                                foreach (var cinfo in pkTimeInfos)
                                {
                                    string reason = teachName + "老师,每天上课超出" + dirtribut.EVERY_DAY_MAX_SLOTS + "节限制";
                                    List<CourseInfo> courseItems = new List<CourseInfo>();
                                    if (cinfo.CouserInfos != null && cinfo.CouserInfos.Count > 1)
                                    {
                                        courseItems.AddRange(cinfo.CouserInfos);
                                    }
                                    else
                                    {
                                        courseItems.Add(cinfo);
                                    }
                                    var scheduleResultIds = courseItems.Select(m => m.ScheduleResultId).ToList();
                                    foreach (var courseItem in courseItems)
                                    {
                                        var model = CreateNoConditionPKModel(courseItem);
                                        if (model == null) continue;
                                        model.PkConditionType = PkConditionType.日课时数限制;
                                        model.AllPkConditionType.Add(model.PkConditionType);
                                        model.AddPKSRIds(PkConditionType.日课时数限制, scheduleResultIds);
                                        // Here the schedule ids also go into AllTreeItemObjectIds,
                                        // so the published TreeItemObjectId lists them next to the
                                        // object ids.
                                        model.AllTreeItemObjectIds.AddRange(scheduleResultIds);
                                        if (!dictInvalideKecheng.ContainsKey(courseItem.TeachClassId))
                                        {
                                            InvalidResultReason data = new InvalidResultReason();
                                            data.Lattic = courseItem;
                                            data.AddReason(reason, week_);
                                            data.AddNewReason("日课时数限制", 0, week_, 0, TimeTypeEnum.整节);
                                            dictInvalideKecheng.Add(courseItem.TeachClassId, data);
                                        }
                                        else
                                        {
                                            InvalidResultReason data = dictInvalideKecheng[courseItem.TeachClassId];
                                            data.AddReason(reason, week_);
                                            data.AddNewReason("日课时数限制", 0, week_, 0, TimeTypeEnum.整节);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (dirtribut.CROSS_AREA_DAYS > 0.0)
                    {
                        CourseInfo singleCourseInfo = null;
                        // Lessons are compared in list order, each with the previous non-online
                        // lesson. Online lessons are ignored and do not reset the comparison.
                        foreach (var infoItem in sigleInfo)
                        {
                            if (infoItem.ClassRoomType != ClassRoomTypeEnum.线上)
                            {
                                if (singleCourseInfo != null)
                                {
                                    double one = singleCourseInfo.WeekDay;
                                    double two = infoItem.WeekDay;
                                    if (isOdd)
                                    {
                                        if (singleCourseInfo.TimeType != TimeTypeEnum.整节)
                                        {
                                            one = one + 0.5;
                                        }
                                        if (infoItem.TimeType != TimeTypeEnum.整节)
                                        {
                                            two = two + 0.5;
                                        }

                                    }
                                    // Example: CROSS_AREA_DAYS 1.5 is odd, so a Monday 整节 lesson
                                    // at 1 and a Tuesday half-section lesson at 2.5 are 1.5 apart.
                                    // That is not below 1.5, so no campus test is made. With 2,
                                    // both positions are whole days, 1 and 2, and the gap of 1
                                    // triggers the test.
                                    double absDay = Math.Abs(two - one);
                                    if (absDay < dirtribut.CROSS_AREA_DAYS)
                                    {
                                        List<string> classroomOrgs = GetOrgByClassRoom(singleCourseInfo.ClassRoomId);
                                        List<string> otherClassroomOrgs = GetOrgByClassRoom(infoItem.ClassRoomId);
                                        // A different campus means the first lesson has a room
                                        // organisation that the second lacks.
                                        var exceptOrgs = classroomOrgs.Except(otherClassroomOrgs);
                                        // Rooms on the first lesson that have no matching
                                        // organisation on the second make the pair cross-campus. A
                                        // first lesson with no resolvable room never triggers
                                        // this.
                                        if (exceptOrgs.Count() > 0)
                                        {
                                            CourseInfo checkCourse;
                                            // The lesson flagged is the later one, unless it is a
                                            // 项目 lesson. In that case the earlier one is flagged,
                                            // and if both are 项目 nothing is flagged.
                                            if (infoItem.TeachClassType != TeachClassTypeEnum.项目)
                                            {
                                                checkCourse = infoItem;
                                            }
                                            else
                                            {
                                                if (singleCourseInfo.TeachClassType == TeachClassTypeEnum.项目)
                                                {
                                                    continue;
                                                }
                                                checkCourse = singleCourseInfo;
                                            }
                                            string reasonCroosArea = teachName + "老师,跨校区任课间隔天数为" + dirtribut.CROSS_AREA_DAYS + "天";
                                            var searchIds = GetDoubleSchedule(adminItems, checkCourse);
                                            var searchResult = searchIds.Select(m => m.ScheduleResultId).ToList();
                                            foreach(var searchObj in searchIds)
                                            {
                                                // CreateNoConditionPKModel is dereferenced without a
                                                // null check here.
                                                var cloneObj = CreateNoConditionPKModel(searchObj);
                                                cloneObj.PkConditionType = PkConditionType.课程分布;
                                                cloneObj.AllPkConditionType.Add(PkConditionType.课程分布);
                                                cloneObj.AddPKSRIds(PkConditionType.课程分布, searchResult);
                                                if(!dictInvalideJiaoshi.ContainsKey(searchObj.TeachClassId))
                                                {
                                                    InvalidResultReason data = new InvalidResultReason();
                                                    data.Lattic = searchObj;
                                                    data.AddReason(reasonCroosArea, searchObj.Week);
                                                    data.AddNewReason("课表分布", searchObj.WeekDay, searchObj.Week, searchObj.Section, searchObj.TimeType);
                                                    dictInvalideJiaoshi.Add(searchObj.TeachClassId, data);
                                                }
                                                else
                                                {
                                                    InvalidResultReason data = dictInvalideJiaoshi[searchObj.TeachClassId];
                                                    data.AddReason(reasonCroosArea, searchObj.Week);
                                                    data.AddNewReason("课表分布", searchObj.WeekDay, searchObj.Week, searchObj.Section, searchObj.TimeType);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The reference lesson moves forward after each in-person lesson,
                                // whether it was flagged or not, so each lesson is compared only
                                // with its in-person predecessor.
                                singleCourseInfo = infoItem;
                            }
                        }
                    }
                }
            }
            CombinResult(dictInvalideJiaoshi, false);
            CombinResult(dictInvalideKecheng, false);
        }

        /// <summary>
        /// Merges one rule's collected reasons into the shared models. isrequest picks the
        /// requirement or the condition dictionary. Weeks and ids are filed under the model's
        /// current PkConditionType, so the rule must set that on the model before merging.
        /// </summary>
        private void CombinResult(Dictionary<string, InvalidResultReason> invalidobj, bool isrequest = true)
        {
            int index = 0;
            foreach (var item in invalidobj)
            {
                index++;
                if (index == 319)
                {
                    Console.WriteLine("111");
                }
                PkResultItemModel model = null;
                // The model is fetched again through Lattic. Because the model already exists for
                // that teaching class, this call also appends Lattic's names and ids to it once
                // more.
                if (isrequest)
                {
                    model = CreateNoRequestPKModel(item.Value.Lattic);
                }
                else
                {
                    model = CreateNoConditionPKModel(item.Value.Lattic);
                }
                // Lattic must still produce a non-null model here. If it does not, this line
                // throws.
                if (model.Weeks.ContainsKey(model.PkConditionType))
                {
                    // The weeks from GetWeek are filed under whatever PkConditionType the rule
                    // last set on this model.
                    model.Weeks[model.PkConditionType].AddRange(item.Value.GetWeek());
                }
                else
                {
                    model.Weeks.Add(model.PkConditionType, item.Value.GetWeek());
                }
                if (model.ScheduleResultIds.ContainsKey(model.PkConditionType))
                {
                    // Only Lattic's own id is added here. The group ids were attached by the rule
                    // before the merge.
                    model.ScheduleResultIds[model.PkConditionType].Add(item.Value.Lattic.ScheduleResultId);
                }
                else
                {
                    model.ScheduleResultIds.Add(model.PkConditionType, new List<string>() { item.Value.Lattic.ScheduleResultId });
                }
                // The combined reason text goes into Reasons, and the publish step later splits it
                // on newlines and deduplicates it.
                model.AddReasons(item.Value.GetNotReason());

                if (model.AllPkConditionTypesString.ContainsKey(model.PkConditionType))
                {
                    // Reason text for a type is appended directly, with no separator, each time
                    // the model is merged under that type.
                    model.AllPkConditionTypesString[model.PkConditionType] = model.AllPkConditionTypesString[model.PkConditionType] + item.Value.GetNotReason();
                }
                else
                {
                    model.AllPkConditionTypesString.Add(model.PkConditionType, item.Value.GetNotReason());
                }
                List<int> adjuWeeks = new List<int>();
            }
        }

        private string GetUserName(string sid)
        {
            return CommonDataHelper.GetTeacherName(sid);
        }

        private string GetClassroomName(string sid)
        {
            // The single-id lookup passes true to GetClassRoomName, while the list overload passes
            // false.
            return CommonDataHelper.GetClassRoomName(sid, true);
        }
        /// <summary>
        /// Room names are joined with no separator. An empty id list gives "无需教室".
        /// </summary>
        private string GetClassroomName(IEnumerable<string> ids)
        {
            if (ids.Count() < 1)
            {
                return "无需教室";
            }
            StringBuilder sb = new StringBuilder();
            foreach (var item in ids)
            {
                sb.Append(CommonDataHelper.GetClassRoomName(item, false));
            }
            return sb.ToString();
        }
        /// <summary>
        /// 根据教室获取机构
        /// </summary>
        List<string> GetOrgByClassRoom(IEnumerable<string> classrooms)
        {
            List<string> list = new List<string>();
            foreach (var item in classrooms)
            {
                // Rooms that do not resolve are skipped, so the list can be shorter than the ids
                // or empty.
                var classRoom = CommonDataHelper.GetClassRoom(item);
                if (classRoom != null)
                {
                    list.Add(classRoom.OrgNo);
                }
            }
            return list;
        }
        public bool ClearCourse(params string[] teachIdItems)
        {

            return true;
        }

        /// <summary>
        /// Deletes the lessons listed in each item's ResultIds, for in-domain teaching classes
        /// only. Ids are deduplicated first because grouped lessons are attached to several models.
        /// A failed delete is logged and returned as false.
        /// </summary>
        public bool ClearCourse2(IEnumerable<PkResultItemModel> alldata)
        {
            List<string> ids = new List<string>();
            var termId = CommonConst.TermId;
            foreach (var item in alldata)
            {
                if (item.TeachClassId != null && CommonDataHelper.IsInDomain(item.TeachClassId))
                {
                    // Only ResultIds is read. ClearAllInvalidCourse fills it before calling, and
                    // any other caller has to fill it too.
                    ids.AddRange(item.ResultIds);
                }
            }

            ids = ids.Distinct().ToList();
            var flag = false;
            // The deduplicated ids go to GlobalModule in one delete call at BelowNormal thread
            // priority, and its result becomes the return value.
            flag = GlobalModule.DeleteCourseByLits(ids, true, false, ThreadPriority.BelowNormal);

            if (!flag)
            {
                Log.SaveAs(this.GetType(), "错误》》》ClearCourse2，行2194", null);
            }
            return flag;

        }




        /// <summary>
        /// Reruns the requirement check over all weeks (week 0) and then deletes every lesson filed
        /// under one of these conflict types. It returns true whatever the delete result is.
        /// </summary>
        public bool ClearAllInvalidCourse()
        {
            //清空所有无效安排的课程
            List<PkConditionType> dics = new List<PkConditionType>();
            // Only ids filed under these types are deleted. The requirement check files ids under
            // whatever PkConfitionType the conflict service reports, so types missing from this
            // list are kept.
            dics.Add(PkConditionType.班级冲突);
            dics.Add(PkConditionType.班级禁排冲突);
            dics.Add(PkConditionType.老师互斥冲突);
            dics.Add(PkConditionType.课程互斥);
            dics.Add(PkConditionType.老师冲突);
            dics.Add(PkConditionType.老师禁排冲突);
            dics.Add(PkConditionType.教室冲突);
            dics.Add(PkConditionType.教室禁排冲突);
            dics.Add(PkConditionType.课程冲突);
            dics.Add(PkConditionType.课程禁排);
            dics.Add(PkConditionType.学生冲突);
            dics.Add(PkConditionType.学生禁排冲突);
            dics.Add(PkConditionType.禁用课表);
            dics.Add(PkConditionType.教学进程冲突);
            dics.Add(PkConditionType.周历冲突);
            dics.Add(PkConditionType.周课冲突);
            dics.Add(PkConditionType.分布冲突);
            dics.Add(PkConditionType.日课时数冲突);
            dics.Add(PkConditionType.跨校区时间间隔);

            // This replaces the cached TreeItemNoRequirement. DicTreeItemNoRequest is cleared
            // first, so models from earlier runs are not included again.
            DicTreeItemNoRequest.Clear();
            // This overwrites TreeItemNoRequirement whatever IsAllweek was used before, so a later
            // GetItemData shows the all-weeks requirement results until Clear is called.
            GetTreeItemNoRequirementChecklistNew(GlobalModule.QueryMainGridAfterWeek(0, true, null, true));

            // An id filed under several selected types is added once for each type, and
            // ClearCourse2 removes the repeats before deleting.
            foreach (PkResultItemModel item in TreeItemNoRequirement)
            {
                foreach (var obj in item.ScheduleResultIds)
                {
                    if (dics.Contains(obj.Key))
                    {
                        item.ResultIds.AddRange(obj.Value);
                    }
                }
            }
            // ClearCourse2 also skips models whose teaching class is outside the admin domain, so
            // only in-domain lessons are deleted.
            ClearCourse2(TreeItemNoRequirement);
            return true;
        }
    }


}
