/*
 * Prepares period and task lists for a task manager view of the current project. Ini copies the
 * period names of PublicResource.project_now into PeriodName_Ds and selects the first one if none
 * is chosen yet. UpdateTaskShow filters pTasks_All down to the tasks of the given periods, and
 * UpdateTaskName lists all task names. The other properties hold the view's table rows, selected
 * row and a flag, and raise a property change on each assignment.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TOUModel;
using TOUPublic.Public.Tool;

namespace JALLEREN.UserPageBLL
{
    public class TaskManagerBLL : NotityHelper
    {
        /// <summary>
        /// Assumes project_now and its PeriodModel are set. A name that is already selected is kept
        /// even if it is not in the rebuilt list.
        /// </summary>
        public void Ini()
        {
            PeriodName_Ds = new ObservableCollection<string>();
            for (int i = 0; i < PublicResource.project_now.PeriodModel.Periods.Count; i++)
            {
                string periodName = PublicResource.project_now.PeriodModel.Periods[i].Period_Name;
                PeriodName_Ds.Add(periodName);
            }
            if (PeriodName == null && PublicResource.project_now.PeriodModel.Periods.Count > 0)
            {
                PeriodName = PeriodName_Ds[0];
            }
        }

        //拿取当前工程的任务名字
        public List<string> TaskNameList = new List<string>();
        /// <summary>
        /// Rebuilds the list from pTasks_All in the same order, so pTasks_All must be filled first.
        /// This list is a plain field, so replacing it raises no property change.
        /// </summary>
        public void UpdateTaskName()
        {
            TaskNameList = new List<string>();
            for (int i = 0; i < pTasks_All.Count; i++)
            {
                TaskNameList.Add(pTasks_All[i].Task_Name);
            }
        }

        //更新当前选择的阶段的任务名字的显示
        public void UpdateTaskShow(List<string> names)
        {
            pTasks_now = new List<PTask>();
            for (int i = 0; i < pTasks_All.Count; i++)
            {
                for (int j = 0; j < names.Count; j++)
                {
                    if (pTasks_All[i].period.Period_Name == names[j])
                    {
                        pTasks_now.Add(pTasks_All[i]);
                        break;
                    }
                }
            }
        }


        private string periodname = null;
        public string PeriodName
        {
            get
            {
                return periodname;
            }
            // Unlike STR in the scanner page, this setter raises the change even when the value is
            // unchanged.
            set
            {
                periodname = value;
                RisPropertyChanged("PeriodName");
            }
        }

        private ObservableCollection<string> periodName_Ds = new ObservableCollection<string>();
        public ObservableCollection<string> PeriodName_Ds
        {
            get { return periodName_Ds; }
            set
            {
                periodName_Ds = value;
                RisPropertyChanged("PeriodName_Ds");
            }
        }

        private ObservableCollection<TaskManagerShow> otm = new ObservableCollection<TaskManagerShow>();
        public ObservableCollection<TaskManagerShow> OTM
        {
            get
            {
                return otm;
            }
            set
            {
                otm = value;
                RisPropertyChanged("OTM");
            }
        }

        private TaskManagerShow taskManagerShow = new TaskManagerShow();
        public TaskManagerShow SelTM
        {
            get
            {
                return taskManagerShow;
            }
            set
            {
                taskManagerShow = value;
                RisPropertyChanged("SelTM");
            }
        }


        private bool isChose = false;
        public bool IsChose
        {
            get
            {
                return isChose;
            }
            set
            {
                isChose = value;
                RisPropertyChanged("IsChose");
            }
        }


        public List<PTask> lpTasks = new List<PTask>();
        public List<PTask> pTasks_now = new List<PTask>();
        public List<PTask> pTasks_All = new List<PTask>();
    }
}
