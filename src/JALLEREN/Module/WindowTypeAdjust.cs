/*
 * Builds MainTreeViewShow trees from project data for binding to a window tree view. ProToTree
 * shows one project's centerline curves and, per period, its section library and tasks.
 * WorldToTree lists all projects with their centerline and periods, and WorldToTree_pro builds
 * that same layout with one project as the root. Each node carries ButtonType entries whose PID
 * picks a Win_ChildType and whose GoWhere string joins action codes with project, period and task
 * IDs separated by "T". The methods only read the project objects and return new trees through out
 * parameters.
 */
using System.Collections.Generic;
using System.Linq;
using TOUModel;
using TOUPublic;
using Math_House;

namespace JALLEREN.Module
{
    /// <summary>
    /// 窗口类型调整器
    /// </summary>
    public class WindowTypeAdjust
    {
        //这个对象ToTree函数，就是把人家这个对象变成一个树对象，树对象绑定到窗口上面去
        public static void ProToTree(TOUModel.Project LP, out TOUModel.MainTreeViewShow mainTreeViewShow)
        {
            // The root is named after the project and has no buttons. The centerline node here
            // also has no buttons, unlike in WorldToTree.
            mainTreeViewShow = new TOUModel.MainTreeViewShow { Name = LP.Project_Name, TreeChildren = new List<TOUModel.MainTreeViewShow>(), LButtonType = null };
            TOUModel.MainTreeViewShow centerLine = new TOUModel.MainTreeViewShow { Name = "中线", TreeChildren = new List<TOUModel.MainTreeViewShow>(), LButtonType = null };

            #region 中线
            //中线下只展示 平曲线 和 竖曲线  因为这两个不用先展示一些东西，就直接是已经添加好了的
            if (LP.centerLine_Now != null && LP.centerLine_Now.P_cef != null)
            {
                // A curve node is added only when its element list exists and is non-empty, so a
                // project without curves shows an empty centerline node.
                if (LP.centerLine_Now.P_cef.Count > 0)//有平曲线数据，才展示平曲线，否则没有平曲线
                {
                    TOUModel.MainTreeViewShow planeNode = new TOUModel.MainTreeViewShow
                    {
                        Name = "平曲线",
                        TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                        LButtonType = new List<TOUModel.ButtonType>(),
                    };
                    // The plane and vertical view buttons share the same PID and differ only in
                    // the final T1 or T2 segment of GoWhere.
                    planeNode.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "查看平曲线", PID = (int)Win_ChildType.中线平曲线控件, GoWhere = "T2T5T" + LP.ID + "T1" });
                    centerLine.TreeChildren.Add(planeNode);
                }
            }
            if (LP.centerLine_Now != null && LP.centerLine_Now.V_cef != null)
            {
                if (LP.centerLine_Now.V_cef.Count > 0)
                {
                    TOUModel.MainTreeViewShow verticalNode = new TOUModel.MainTreeViewShow
                    {
                        Name = "竖曲线",
                        TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                        LButtonType = new List<TOUModel.ButtonType>(),
                    };
                    // This uses the same PID as the plane view button, with the final GoWhere
                    // segment T2 selecting the vertical curves.
                    verticalNode.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "查看竖曲线", PID = (int)Win_ChildType.中线平曲线控件, GoWhere = "T2T5T" + LP.ID + "T2" });
                    centerLine.TreeChildren.Add(verticalNode);
                }
            }
            mainTreeViewShow.TreeChildren.Add(centerLine);
            #endregion

            #region 工期阶段
            TOUModel.MainTreeViewShow period = new TOUModel.MainTreeViewShow
            {
                Name = "工期阶段",
                TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                LButtonType = null
            };
            // Periods is used without its own null check once PeriodModel is present.
            if (LP.PeriodModel != null)
            {
                for (int i = 0; i < LP.PeriodModel.Periods.Count; i++)//每个阶段都有断面库
                {
                    TOUModel.MainTreeViewShow periodNode = new TOUModel.MainTreeViewShow
                    {
                        Name = LP.PeriodModel.Periods[i].Period_Name,
                        TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                        LButtonType = new List<TOUModel.ButtonType>(),
                    };
                    // The add-task button's GoWhere carries the project ID and the period ID.
                    periodNode.LButtonType.Add(new TOUModel.ButtonType
                    {
                        ButtonName = "添加任务",
                        PID = (int)Win_ChildType.任务,
                        GoWhere = "T5T1T" + LP.ID + "T" + LP.PeriodModel.Periods[i].ID
                    });


                    // Tasks are matched to a period by Period_Name, not by ID, so periods with the
                    // same name list the same tasks. FindAll already returns a new list, and
                    // ToList copies it again.
                    var ptasks = LP.Task_Set.FindAll(delegate (PTask pt) { return pt.period.Period_Name == LP.PeriodModel.Periods[i].Period_Name; }).ToList();
                    TOUModel.MainTreeViewShow section = new TOUModel.MainTreeViewShow
                    {
                        Name = "断面库",
                        TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                        LButtonType = new List<TOUModel.ButtonType>(),
                    };
                    // Each period's section library node gets a modify-section button keyed by
                    // project and period ID.
                    section.LButtonType.Add(new TOUModel.ButtonType
                    {
                        ButtonName = "修改断面",
                        PID = (int)Win_ChildType.分期链接断面,
                        GoWhere = "T4T3T" + LP.ID + "T" + LP.PeriodModel.Periods[i].ID
                    });
                    periodNode.TreeChildren.Add(section);
                    // FindAll returns an empty list when nothing matches, so this branch is
                    // entered even with no tasks and simply adds none.
                    if (ptasks != null)
                    {

                        for (int k = 0; k < ptasks.Count; k++)
                        {
                            TOUModel.MainTreeViewShow ptask = new TOUModel.MainTreeViewShow
                            {
                                Name = ptasks[k].Task_Name,
                                TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                                LButtonType = new List<TOUModel.ButtonType>(),
                            };
                            // Each task node gets three buttons: process, view results and delete.
                            // Their GoWhere strings share the project, period and task IDs and
                            // differ only in the second code (T4, T5 or T2).
                            ptask.LButtonType.Add(new TOUModel.ButtonType
                            {
                                ButtonName = "进入任务处理",
                                PID = (int)Win_ChildType.任务处理,
                                GoWhere = "T5T4T" + LP.ID + "T" + LP.PeriodModel.Periods[i].ID + "T" + ptasks[k].Task_ID
                            });
                            ptask.LButtonType.Add(new TOUModel.ButtonType
                            {
                                ButtonName = "查看数据成果",
                                PID = (int)Win_ChildType.数据成果,
                                GoWhere = "T5T5T" + LP.ID + "T" + LP.PeriodModel.Periods[i].ID + "T" + ptasks[k].Task_ID
                            });
                            ptask.LButtonType.Add(new TOUModel.ButtonType
                            {
                                ButtonName = "删除任务",
                                PID = (int)Win_ChildType.删除任务,
                                GoWhere = "T5T2T" + LP.ID + "T" + LP.PeriodModel.Periods[i].ID + "T" + ptasks[k].Task_ID
                            });
                            // Task nodes are siblings of the section library under the period
                            // node, added after it.
                            periodNode.TreeChildren.Add(ptask);
                        }
                    }
                    period.TreeChildren.Add(periodNode);
                }

            }
            mainTreeViewShow.TreeChildren.Add(period);
            #endregion
        }

        /// <summary>
        /// 把世界数据集合转成树状数据
        /// </summary>
        /// <param name="lproject">世界数据集合</param>
        /// <param name="mainTreeViewShow">返回值的树状集合</param>
        public static void WorldToTree(List<TOUModel.Project> lproject, out TOUModel.MainTreeViewShow mainTreeViewShow)
        {
            // The root of the all-projects tree owns the add-project button. Its GoWhere uses
            // zeros because no project exists yet.
            mainTreeViewShow = new TOUModel.MainTreeViewShow { Name = "项目集合", TreeChildren = new List<TOUModel.MainTreeViewShow>(), LButtonType = new List<TOUModel.ButtonType>() };
            mainTreeViewShow.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "添加项目", PID = (int)Win_ChildType.新增项目, GoWhere = "T1T1T0T0T0" });//添加项目
            for (int i = 0; i < lproject.Count; i++)
            {
                // One node per project, in list order, with delete and rename buttons keyed by
                // project ID.
                TOUModel.MainTreeViewShow projectNode = new TOUModel.MainTreeViewShow { Name = lproject[i].Project_Name, TreeChildren = new List<TOUModel.MainTreeViewShow>(), LButtonType = new List<TOUModel.ButtonType>() };
                projectNode.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "删除项目", PID = (int)Win_ChildType.删除项目, GoWhere = "T1T2T" + lproject[i].ID });//删除项目
                projectNode.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "修改名称", PID = (int)Win_ChildType.修改项目, GoWhere = "T1T3T" + lproject[i].ID });

                #region 中线
                //中线
                TOUModel.MainTreeViewShow centerLine = new TOUModel.MainTreeViewShow { Name = "中线", TreeChildren = new List<TOUModel.MainTreeViewShow>(), LButtonType = new List<TOUModel.ButtonType>() };
                // Unlike ProToTree, the centerline node here has a modify-centerline button, and
                // the curve nodes below have no buttons.
                centerLine.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "修改中线", PID = (int)Win_ChildType.基准中线, GoWhere = "T2T3T" + lproject[i].ID });
                //中线下只展示 平曲线 和 竖曲线  因为这两个不用先展示一些东西，就直接是已经添加好了的
                if (lproject[i].centerLine_Now != null && lproject[i].centerLine_Now.P_cef != null)
                {
                    if (lproject[i].centerLine_Now.P_cef.Count > 0)//有平曲线数据，才展示平曲线，否则没有平曲线
                    {
                        // The plane and vertical curve nodes here only mark that data exists;
                        // their LButtonType is null.
                        TOUModel.MainTreeViewShow planeNode = new TOUModel.MainTreeViewShow
                        {
                            Name = "平曲线",
                            TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                            LButtonType = null
                        };
                        centerLine.TreeChildren.Add(planeNode);
                    }
                }
                if (lproject[i].centerLine_Now != null && lproject[i].centerLine_Now.V_cef != null)
                {
                    if (lproject[i].centerLine_Now.V_cef.Count > 0)
                    {
                        TOUModel.MainTreeViewShow verticalNode = new TOUModel.MainTreeViewShow
                        {
                            Name = "竖曲线",
                            TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                            LButtonType = null
                        };
                        centerLine.TreeChildren.Add(verticalNode);
                    }
                }
                projectNode.TreeChildren.Add(centerLine);
                #endregion

                #region 工期阶段
                //为 工期阶段
                TOUModel.MainTreeViewShow period = new TOUModel.MainTreeViewShow
                {
                    Name = "工期阶段",
                    TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                    LButtonType = new List<TOUModel.ButtonType>()
                };
                // The period group node gets a modify-periods button, and each period gets only a
                // modify-section button. Tasks are not listed in this tree.
                period.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "修改工期", PID = (int)Win_ChildType.分期划分, GoWhere = "T3T3T" + lproject[i].ID });
                // Both PeriodModel and its Periods list are checked, so a project without periods
                // still gets an empty period group.
                if (lproject[i].PeriodModel != null && lproject[i].PeriodModel.Periods != null)
                {
                    for (int j = 0; j < lproject[i].PeriodModel.Periods.Count; j++)//每个阶段都有断面库
                    {
                        TOUModel.MainTreeViewShow periodNode = new TOUModel.MainTreeViewShow
                        {
                            Name = lproject[i].PeriodModel.Periods[j].Period_Name,
                            TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                            LButtonType = new List<TOUModel.ButtonType>(),
                        };
                        periodNode.LButtonType.Add(new TOUModel.ButtonType
                        {
                            ButtonName = "修改断面",
                            PID = (int)Win_ChildType.分期链接断面,
                            GoWhere = "T4T3T" + lproject[i].ID + "T" + lproject[i].PeriodModel.Periods[j].ID
                        });
                        period.TreeChildren.Add(periodNode);
                    }

                }
                projectNode.TreeChildren.Add(period);
                #endregion
                // Each finished project subtree is added to the root after its centerline and
                // period nodes are filled.
                mainTreeViewShow.TreeChildren.Add(projectNode);
            }
        }

        /// <summary>
        /// 把世界数据集合转成两级树状数据
        /// </summary>
        /// <param name="p">项目信息</param>
        /// <param name="mainTree">树状集合</param>
        public static void WorldToTree_pro(TOUModel.Project p, out TOUModel.MainTreeViewShow mainTree)
        {
            // Builds the same subtree as one iteration of WorldToTree, but with the project itself
            // as the root.
            mainTree = new TOUModel.MainTreeViewShow { Name = p.Project_Name, TreeChildren = new List<TOUModel.MainTreeViewShow>(), LButtonType = new List<TOUModel.ButtonType>() };
            mainTree.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "删除项目", PID = (int)Win_ChildType.删除项目, GoWhere = "T1T2T" + p.ID });//删除项目
            mainTree.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "修改名称", PID = (int)Win_ChildType.修改项目, GoWhere = "T1T3T" + p.ID });
            #region 中线
            //中线
            TOUModel.MainTreeViewShow centerLine = new TOUModel.MainTreeViewShow { Name = "中线", TreeChildren = new List<TOUModel.MainTreeViewShow>(), LButtonType = new List<TOUModel.ButtonType>() };
            centerLine.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "修改中线", PID = (int)Win_ChildType.基准中线, GoWhere = "T2T3T" + p.ID });
            //中线下只展示 平曲线 和 竖曲线  因为这两个不用先展示一些东西，就直接是已经添加好了的
            if (p.centerLine_Now != null && p.centerLine_Now.P_cef != null)
            {
                // A curve node appears only for a non-empty list, without buttons, as in
                // WorldToTree.
                if (p.centerLine_Now.P_cef.Count > 0)//有平曲线数据，才展示平曲线，否则没有平曲线
                {
                    TOUModel.MainTreeViewShow planeNode = new TOUModel.MainTreeViewShow
                    {
                        Name = "平曲线",
                        TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                        LButtonType = null
                    };
                    centerLine.TreeChildren.Add(planeNode);
                }
            }
            if (p.centerLine_Now != null && p.centerLine_Now.V_cef != null)
            {
                if (p.centerLine_Now.V_cef.Count > 0)
                {
                    TOUModel.MainTreeViewShow verticalNode = new TOUModel.MainTreeViewShow
                    {
                        Name = "竖曲线",
                        TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                        LButtonType = null
                    };
                    centerLine.TreeChildren.Add(verticalNode);
                }
            }
            mainTree.TreeChildren.Add(centerLine);
            #endregion

            #region 工期阶段
            //为 工期阶段
            TOUModel.MainTreeViewShow period = new TOUModel.MainTreeViewShow
            {
                Name = "工期阶段",
                TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                LButtonType = new List<TOUModel.ButtonType>()
            };
            // The period group node gets the same modify-periods button as in WorldToTree.
            period.LButtonType.Add(new TOUModel.ButtonType { ButtonName = "修改工期", PID = (int)Win_ChildType.分期划分, GoWhere = "T3T3T" + p.ID });
            // Only PeriodModel is null-checked here, not its Periods list.
            if (p.PeriodModel != null)
            {
                for (int j = 0; j < p.PeriodModel.Periods.Count; j++)//每个阶段都有断面库
                {
                    TOUModel.MainTreeViewShow periodNode = new TOUModel.MainTreeViewShow
                    {
                        Name = p.PeriodModel.Periods[j].Period_Name,
                        TreeChildren = new List<TOUModel.MainTreeViewShow>(),
                        LButtonType = new List<TOUModel.ButtonType>(),
                    };
                    periodNode.LButtonType.Add(new TOUModel.ButtonType
                    {
                        ButtonName = "修改断面",
                        PID = (int)Win_ChildType.分期链接断面,
                        GoWhere = "T4T3T" + p.ID + "T" + p.PeriodModel.Periods[j].ID
                    });
                    // Each period becomes a child with a modify-section button keyed by project
                    // and period ID.
                    period.TreeChildren.Add(periodNode);
                }

            }
            // The tree ends with the centerline and period groups, in that order.
            mainTree.TreeChildren.Add(period);
            #endregion

        }
    }
}
