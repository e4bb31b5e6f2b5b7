/*
 * Builds the left-hand navigation trees as TNode arrays from DataTables read through
 * ServiceLeftTreeDao: classes by enrollment type, year, speciality and class; teachers under an
 * organization hierarchy; rooms by type, building and room; and courses by elective type with
 * class or teaching-method levels below. Most builders group rows by one column and keep each
 * group's first row to get one row per node. They pass those rows with column names to TNode
 * factory methods, then link levels by setting SubNodes and ParentNode by hand. The batch-removal
 * trees reuse these builders and can put a root node with Tag TreeItemType.ALL in front.
 */
using CommonHelper;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenbeZo.Dao;
using RenbeZo.Global;

namespace RenbeZo.ServiceClient
{
    /// <summary>
    /// 树形结构相关
    /// </summary>
    public class ServiceLeftTree
    {
        /// <summary>
        /// One DAO per instance; every query here goes through it and nothing in this class caches
        /// results, so each call reads the data again.
        /// </summary>
        private ServiceLeftTreeDao dao = new ServiceLeftTreeDao();

        #region 数据服务组：班级、教师、场地、课程类别、课程
      
        #region 获取《学制班级》树形结构数据

        /// <summary>
        /// 根据课表ID获取班级分类树形机构Node
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="adminDomain"></param>
        /// <returns></returns>
        public TNode[] GetNodesByClass(string termId, string[] adminDomain)
        {
            // Builds a separate year forest for each enrollment type and concatenates them, so a
            // year shared by two enrollment types appears as two year nodes. Returns an empty
            // array rather than null, which lets GetBatchRemoveNodesByClass AddRange the result
            // directly.
            List<TNode> nodes = new List<TNode>();

            // A null or empty term ID returns before any query runs.
            if (string.IsNullOrEmpty(termId))
            {
                return nodes.ToArray();
            }

            // 1. 分类  老年教育、成人高等教育
            var groups = dao.GetNodesByClassMain(termId, adminDomain)
                                            .Rows
                                            .Cast<DataRow>()
                                            .ToList()
                                            .Cast<DataRow>()
                                            .GroupBy(
                                                        rItem => rItem["EnrollTypeId"].ToString()
                                                    )
                                            .Select(
                                                        g => new
                                                        {
                                                            // EnrollTypeId
                                                            Key = g.Key,

                                                            // EnrollTypeName
                                                            EnrollTypeName = g.AsEnumerable()
                                                                    .First()["EnrollTypeName"]
                                                                    .ToString(),

                                                            Values = g.AsEnumerable().ToList(),
                                                        }
                                                    )
                                            .ToList();

            // Each group holds all rows of one EnrollTypeId; its name is read from the group's
            // first row, so if rows disagree the first name wins.
            foreach (var item in groups)
            {
                // 分类数据
                var dataRows = item.Values;

                // 2. 分类 ： 年份
                List<DataRow> mainLevel = new List<DataRow>();
                // Grouping by YearName and keeping the first row gives one row per year; rows with
                // YearName A, A, B yield two rows and so two year nodes.
                var enumgroup = dataRows.GroupBy(C => C["YearName"].ToString());

                foreach (var ditem in enumgroup)
                {
                    // Make one just!
                    mainLevel.Add(ditem.ToList().First());
                }
                // Year nodes are built from the deduplicated rows with Year and YearName as the
                // column arguments.
                TNode[] yearLevelArray = TNode.GenTNodes(mainLevel, "Year", "YearName");

                List<TNode> secondLevelNodesList = new List<TNode>();
                // Speciality rows are deduplicated by SpecialAndGradeID rather than SpecialityId,
                // so one speciality can give several rows here.
                List<DataRow> secondLevelDataRows = new List<DataRow>();

                // 2.2 二级分类：年级、专业两级关联
                foreach (var ditem in dataRows.GroupBy(C => C["SpecialAndGradeID"].ToString()))
                {
                    // Make one just!
                    secondLevelDataRows.Add(ditem.ToList().First());
                }

                foreach (var yearNode in yearLevelArray)
                {
                    // Every year node receives the full deduplicated speciality list; picking the
                    // rows for this year is left to GenTNodesByParent with YearName as the column
                    // argument.
                    TNode[] subClass = TNode.GenTNodesByParent(
                                                        secondLevelDataRows,
                                                        yearNode,
                                                        "YearName",
                                                        "SpecialityId",
                                                        "SpecialityName");

                    // Collected across all years so the class level below is built in one pass
                    // over every speciality node.
                    secondLevelNodesList.AddRange(subClass);

                    yearNode.SubNodes = subClass;

                    // 设置父级节点
                    foreach (var jsNode in subClass)
                    {
                        jsNode.ParentNode = yearNode;
                    }
                    // Runs once per year node within one enrollment-type group, so each year label
                    // gets exactly one enrollment type name appended.
                    yearNode.NodeDisplayName += item.EnrollTypeName;
                }

                // 3. 分类 ： 最后一级
                foreach (var fItem in secondLevelNodesList)
                {
                    // The class filter matches rows whose SpecialityId equals the node's speciality
                    // value within the same year.
                    TNode[] sutudentClass = TNode.GenTNodesByParent(
                                                                dataRows.Where(
                                                                    c => (
                                                                            c["SpecialityId"].ToString() == fItem.Values
                                                                          &&
                                                                          c["Year"].ToString() == fItem.ParentNode.Values
                                                                        )
                                                                        ||
                                                                        (
                                                                            fItem.Values == c["SpecialityId"].ToString()
                                                                          &&
                                                                          c["Year"].ToString() == fItem.ParentNode.Values
                                                                        )
                                                                    )
                                                                .ToList(),

                                                                fItem,
                                                                "SpecialityName",
                                                                "AdminClassId",
                                                                "AdminClassName");

                    // The row filter above reads fItem.ParentNode.Values, which the year loop set;
                    // building this level before that loop would dereference a missing parent.
                    fItem.SubNodes = sutudentClass;

                    // 设置父级节点
                    foreach (var sItem in sutudentClass)
                    {
                        sItem.ParentNode = fItem;
                    }
                }
                // Only year nodes enter the result; speciality and class nodes are reached through
                // SubNodes.
                nodes.AddRange(yearLevelArray);
            }
            return nodes.ToArray();
        }

        #endregion

        #region 《按教师》开课部门数据区域

        /// <summary>
        /// 查询具体的教师数据，教师数据封装成树结构数据
        /// </summary>
        /// <returns></returns>
        public TNode[] GetNodesByTeacher(string dimenstion = "1")
        {
            // Any exception from the DAO or TNode helpers is logged with its full text and yields
            // null, the same result as an empty teacher table.
            try
            {
                DataTable dtTeachers = null;
                dtTeachers = dao.GetNodesByTeacher(dimenstion);

                if (dtTeachers == null || dtTeachers.Rows.Count < 1)
                {
                    return null;
                }

                var teacherMap = dtTeachers
                                .Rows
                                .Cast<DataRow>()
                                .ToList();

                TNode[] tNodes = null;

                // Teacher nodes are built with ORG_NO, the column the organization hierarchy below
                // also uses, as their key column.
                tNodes = TNode.GenTNodes(teacherMap, "ORG_NO", "teacherName");

                // Organization rows are kept only when dimensionId equals the requested dimension,
                // then linked into a hierarchy with orgParentId, ORG_NO and orgName.
                var hierarchNodeArry = TNode.GenHierarchyNodes(
                                                        dao.GetOrgRows()
                                                        .Rows
                                                        .Cast<DataRow>()
                                                        .Where(og => og["dimensionId"].ToString() == dimenstion)
                                                        .ToList(),
                                                        "orgParentId",
                                                        "ORG_NO",
                                                        "orgName"
                                                        );

                var contanier = new List<TNode>();

                // Roots plus all their descendants go into one flat array, so the merge receives
                // every organization level and not just the roots.
                foreach (var hnItem in hierarchNodeArry)
                {
                    var ts = TNode.QueryAllDescendants(hnItem);
                    contanier.AddRange(ts);
                }
                contanier.AddRange(hierarchNodeArry);

                // The key change to teacherId runs after the merge, while teacher nodes still hold
                // the ORG_NO-based keys they were built with. With no teacher node, null is
                // returned instead of a bare organization tree.
                if (tNodes.Length >= 1)
                {
                    TNode.MergeNodesArray(contanier.ToArray(), tNodes);
                    TNode.MyChangeNodeKeys(tNodes, "teacherId");
                }
                else
                {
                    hierarchNodeArry = null;
                }

                // Only organization roots are returned; the tNodes array itself is not part of the
                // result.
                return hierarchNodeArry;
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "#教师树数据异常164# " + ex.ToString());
            }
            return null;
        }

        #endregion

        #region 《按场地》-- 分类数据

        /// <summary>
        /// 查询场地列表
        /// </summary>
        /// <returns></returns>
        public TNode[] GetNodesByPlace()
        {
            // Builds three levels: types from the building table, buildings under each type, and
            // rooms under each building.
            DataTable dtPlace = null;
            dtPlace = dao.GetNodesByPlace();
            DataTable dtBuilding = dao.GetNodesBuilding();

            // A missing or empty place table is logged and returns null rather than an empty
            // array.
            if (dtPlace == null || dtPlace.Rows.Count < 1)
            {
                Log.SaveAs(this.GetType(), " 无教室数据，原因：码表为空！");
                return null;
            }

            List<DataRow> placeMap = new List<DataRow>();
            placeMap = dtPlace.Rows.Cast<DataRow>().ToList();

            List<DataRow> buildMap = dtBuilding.Rows.Cast<DataRow>().ToList();

            TNode[] typeChildNodeArray = TNode.GenTNodes(buildMap, "Type", "typeName");

            // One row per TypeBuildingID becomes a building candidate; three rooms sharing one
            // TypeBuildingID collapse to a single row.
            var typeInfoUnit = placeMap.GroupBy(C => C["TypeBuildingID"].ToString());
            List<DataRow> placeTypeInfoAry = new List<DataRow>();

            foreach (var titem in typeInfoUnit)
            {
                placeTypeInfoAry.Add(titem.ToList().First());
            }

            List<TNode> buildingNodes = new List<TNode>();

            /* Type Level 的子节点，建筑一级 */
            foreach (var typeItem in typeChildNodeArray)
            {
                // Each type node receives the full deduplicated list, with TypeName as the column
                // argument for matching the parent.
                TNode[] buildArray = TNode.GenTNodesByParent(
                                                            placeTypeInfoAry,
                                                            typeItem,
                                                            "TypeName",
                                                            "bId",
                                                            "bName");
                buildingNodes.AddRange(buildArray);
                typeItem.SubNodes = buildArray;

                // 设置父级数据
                foreach (var bItem in buildArray)
                {
                    bItem.ParentNode = typeItem;
                }
            }

            // 教室分类：场地类型
            foreach (var node in buildingNodes)
            {
                // Rooms are matched on both the parent type's Values and the building's Values, so
                // one bId under two types gets two separate room lists.
                TNode[] placeClassNodes = TNode.GenTNodesByParent(
                                                    placeMap.Where(
                                                        c => c["Type"].ToString() == node.ParentNode.Values
                                                        && c["bId"].ToString() == node.Values)
                                                        .ToList(),
                                                        node,
                                                        "bName",
                                                        "cId",
                                                        "cName");
                node.SubNodes = placeClassNodes;

                // 设置父级数据
                foreach (var pNode in placeClassNodes)
                {
                    pNode.ParentNode = node;
                }
            }
            // Only type nodes are returned; buildings and rooms hang below them.
            return typeChildNodeArray;
        }

        /// <summary>
        /// 根据树节点类型生成根节点
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static TNode GetFirstRoot(TreeItemType type)
        {
            // The display name depends on the tree type and stays unset for any type reaching
            // default, while Tag is set to TreeItemType.ALL in every case.
            var rootNode = new TNode();

            switch (type)
            {
                case TreeItemType.ClassItem:
                    rootNode.NodeDisplayName = "所有班级";
                    break;
                case TreeItemType.BuildingPlace:
                    rootNode.NodeDisplayName = "所有教室";
                    break;
                case TreeItemType.CourseType:
                    rootNode.NodeDisplayName = "所有课程";
                    break;
                case TreeItemType.Teacher:
                    rootNode.NodeDisplayName = "所有教师";
                    break;
                default:
                    break;
            }

            rootNode.Tag = TreeItemType.ALL;

            return rootNode;
        }

        /// <summary>
        /// 获取批量脱排设置-树结构
        /// </summary>
        /// <returns></returns>
        public TNode[] GetBatchRemoveNodesByClass(
                                             bool withRoot,
                                             string[] adminDomain)
        {
            // With withRoot the 所有班级 root comes first and the class forest follows as its
            // siblings, not as its children.
            List<TNode> container = null;

            if (withRoot)
            {
                container = new List<TNode>() { GetFirstRoot(TreeItemType.ClassItem) };
            }
            else
            {
                container = new List<TNode>();
            }

            // Uses the term ID held in CommonConst rather than a parameter, so the tree follows
            // whatever term is stored there at call time.
            var teachingAdminTreeAry = GetNodesByClass(CommonConst.TermId, adminDomain);

            container.AddRange(teachingAdminTreeAry);

            return container.ToArray();
        }




        /// <summary>
        /// 按照课程批量脱排设置树
        /// 课程类别--课程--班级
        /// </summary>
        /// <returns></returns>
        public TNode[] GetBatchRemoveNodesByCourseTree(List<string> deleteTeachclassIds,string keyid = "-1")
        {
            // Builds elective type, course and class levels from one course table loaded once.
            DataRow[] allDatas = dao.GetMainCourse()
                                    .Rows
                                    .Cast<DataRow>()
                                    .ToArray();

            List<TNode> container = new List<TNode>();
            List<DataRow> unitItem = new List<DataRow>();

            // One row per ElectiveName becomes an elective node keyed by ElectiveType; two names
            // sharing one ElectiveType give two nodes with the same key.
            foreach (var item in allDatas.GroupBy(M => M["ElectiveName"].ToString()))
            {
                var rows = item.ToList();
                if (rows.Count > 0)
                {
                    unitItem.Add(rows.First());
                }
            }

            var electiveNodes = TNode.GenTNodes(unitItem, "ElectiveType", "ElectiveName");

            container.AddRange(electiveNodes);

            // One row per CourseIdAndType value becomes a course node under its elective type.
            var groups = allDatas.GroupBy(M => M["CourseIdAndType"].ToString());
            List<DataRow> unitItemTwo = new List<DataRow>();
            foreach (var item in groups)
            {
                var rows = item.ToList();
                if (rows.Count > 0)
                { 
                    unitItemTwo.Add(rows.First());
                }
            }
            foreach (var electiveNode in electiveNodes)
            {
                // Course rows are picked by ElectiveType equal to the elective node's Values; this
                // builder uses GenTNodes and sets ParentNode afterwards by hand.
                var courseNodes = TNode.GenTNodes(unitItemTwo.Where(p => p["ElectiveType"].ToString() == electiveNode.Values).ToList(),
                                                                         "CourseIdAndType",
                                                                         "CourseName");

                if (courseNodes != null)
                {
                    foreach (var courseNode in courseNodes)
                    {
                        courseNode.ParentNode = electiveNode;

                        // Class rows are matched on the CourseIdAndType read from the course
                        // node's CacheDataRow as a DataRow, not on the node's Values.
                        TNode[] classTNodes = TNode.GenTNodes(allDatas.Where(c => c["CourseIdAndType"].ToString() == (courseNode.CacheDataRow as DataRow)["CourseIdAndType"].ToString()).ToList(),
                                                             "AcID",
                                                             "ClassName");

                        if (classTNodes != null)
                        {
                            foreach (var classNode in classTNodes)
                            {
                                classNode.ParentNode = courseNode;
                                // Only class nodes get a Tag in this tree; elective and course
                                // nodes are not tagged here.
                                classNode.Tag = TreeItemType.CourseType;
                            }
                        }
                        courseNode.SubNodes = classTNodes;
                    }
                }

                electiveNode.SubNodes = courseNodes;
            }
            // Only elective nodes are returned; ToList copies the list before the array is made.
            return container.ToList().ToArray();
        }



        /// <summary>
        /// 获取批量脱排设置-树结构
        /// 全校所有课程 - 课程类别 - 课程 - 教学方式
        /// </summary>
        /// <returns></returns>
        public TNode[] GetBatchRemoveNodesByCourse(bool withRoot)
        {
            #region 第三级，课程


            // Builds elective type, teaching method and course levels, and tags each course node
            // with the AcID values it covers.
            var courseRows = dao.GetBatchRemoveWindowByCourse()
                         .Rows
                         .Cast<DataRow>()
                         .ToArray();

            List<TNode> container = new List<TNode>();

            if (withRoot)
            {
                // The optional root is added to container, ahead of the elective nodes.
                container.Add(GetFirstRoot(TreeItemType.CourseType));
            }

            List<DataRow> unitItem = new List<DataRow>();

            // Same one-row-per-ElectiveName step as the course-tree builder above.
            foreach (var item in courseRows.GroupBy(M => M["ElectiveName"].ToString()))
            {
                var rows = item.ToList();
                if (rows.Count > 0)
                {
                    unitItem.Add(rows.First());
                }
            }
            var electiveNodes = TNode.GenTNodes(unitItem, "ElectiveType", "ElectiveName");

            /* 课程 的子节点，理论 + 实操 */
            foreach (var electiveNode in electiveNodes)
            {
                // At most two rows go in: the first 理论 row and the first 实操 row whose ElectiveName
                // equals the elective node's display name; rows with any other TeachName get no
                // teaching-method node.
                List<DataRow> rows = new List<DataRow>();

                // 添加理论数据
                var tmp = courseRows.FirstOrDefault(c => c["TeachName"].ToString() == "理论"
                      && c["ElectiveName"].ToString().Equals(electiveNode.NodeDisplayName));

                if (tmp != null)
                {
                    rows.Add(tmp);
                }

                // 添加实操数据
                var tmp2 = courseRows.FirstOrDefault(c => c["TeachName"].ToString() == "实操"
                        && c["ElectiveName"].ToString().Equals(electiveNode.NodeDisplayName));

                if (tmp2 != null)
                {
                    rows.Add(tmp2);
                }

                // Teaching-method nodes use TeachType as the key column and TeachName as the
                // label, with ElectiveName as the column argument tied to the parent.
                TNode[] practiceNodes = TNode.GenTNodesByParent(
                                                                rows,
                                                                electiveNode,
                                                                "ElectiveName",
                                                                "TeachType",
                                                                "TeachName");

                if (practiceNodes != null)
                {
                    foreach (var pNode in practiceNodes)
                    {
                        pNode.ParentNode = electiveNode;
                    }
                }

                // 挂接子节点，理论，实操
                electiveNode.SubNodes = practiceNodes;

                /* 课程 >> 理论，实操 子节点对应的数据 */
                List<DataRow> firstLevelNodesList = new List<DataRow>();
                // Rows are matched by display names, TeachName against the method node and
                // ElectiveName against its parent, then grouped by GroupKeyID.
                foreach (var teachNode in practiceNodes)
                {
                    // 关联的数据

                    var tmp3 = courseRows.Where(c => c["TeachName"].ToString().Equals(teachNode.NodeDisplayName) && c["ElectiveName"].ToString().Equals(teachNode.ParentNode.NodeDisplayName))
                       .ToList()
                      .GroupBy(p => p["GroupKeyID"].ToString());
                    foreach (var ditem in tmp3)
                    {
                        // Make one just!
                        firstLevelNodesList.Add(ditem.First());
                    }

                    // One row per GroupKeyID becomes a course node keyed by GroupKeyID and
                    // labelled with CourseName.
                    TNode[] courseNodes = TNode.GenTNodesByParent(
                                                              firstLevelNodesList,
                                                              teachNode,
                                                              "TeachName",
                                                              "GroupKeyID",
                                                              "CourseName"
                                                              );
                    teachNode.SubNodes = courseNodes;
                     
                    // tmp3 is enumerated again here, so the grouping reruns over the same list and
                    // yields the same keys.
                    foreach (var ditem in tmp3)
                    {
                        var groupRows = ditem.ToList();

                        // First throws when no course node has Values equal to the group key, so
                        // every GroupKeyID group must have produced a course node above.
                        var courseNode = courseNodes.First(c => c.Values.Equals(ditem.Key));

                        var courseKeyIds = groupRows.Select(m => m["AcID"].ToString()).ToList();
                        courseNode.Tag = TreeItemType.CourseType;
                        // TagOne holds every AcID in the group, comma-joined in row order; rows
                        // with AcID 11 and 12 give "11,12".
                        courseNode.TagOne = string.Join(",", courseKeyIds);
                    }
                }
            }

            // Elective nodes follow the optional root as siblings.
            container.AddRange(electiveNodes);

            return container.ToArray();
            #endregion
        }

        #endregion

        #region 树结构遍历辅助方法[工具方法]

        /// <summary>
        /// 获取当前层级下面所有的子节点通过数组[直接循环可用]
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns></returns>
        public TNode[] GetAllSubnodesFromLevel(TNode[] nodes)
        {
            // Flattens exactly one level: the direct children of each node in input order; null
            // nodes and nodes without SubNodes are skipped, and an empty input gives an empty
            // array.
            var levelNodes = new List<TNode>();

            foreach (var item in nodes)
            {
                if (item != null && item.SubNodes != null)
                {
                    levelNodes.AddRange(item.SubNodes);
                }
            }
            return levelNodes.ToArray();
        }

        #endregion

        #endregion
    }
}
