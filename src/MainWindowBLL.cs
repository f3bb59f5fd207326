/*
 * Main window state. Ini sets up the page list, selecting its only entry raises
 * UpdateNowPage_Even, and then it loads the shared parameter files into PublicResource.WorldClass.
 * For each of the four files, a missing file is created empty and its list starts empty, while an
 * existing file is decoded. Settings are checked last. NowPage forwards every assignment to the
 * page-change event.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;
using TOUModel;
using Newtonsoft.Json.Linq;
using JALLEREN.Tool;
using TOUPublic.Public.Tool;

namespace JALLEREN
{
	public delegate void UpdateNowppage(string pagename);

	
	public class MainWindowBLL:NotityHelper
	{
		
		
		private ObservableCollection<string> opage = new ObservableCollection<string>();

		public event UpdateNowppage UpdateNowPage_Even;

		public void UpdateNowPage(string pagename)
		{
			UpdateNowPage_Even?.Invoke(pagename);
		}

		public void Ini()
		{
			OPage = new ObservableCollection<string>();
			OPage.Add("项目页");
			// The page event fires here, before any parameter file is loaded, so handlers run
			// while WorldClass still holds its earlier lists.
			NowPage = OPage[0];
			string project_path = PublicResource.ParameterPath + "Project.tou";
			if (!File.Exists(project_path))
			{
				// File.Create returns an open stream; closing it at once releases the handle so
				// the later save methods can write to the file.
				File.Create(project_path).Close();
				PublicResource.WorldClass.project_set = new List<Project>();
            }
			else
			{
				PublicResource.DecodeProjectSet(project_path);
			}

			string PM_path = PublicResource.ParameterPath + "PeriodModels.tou";
			if (!File.Exists(PM_path))
			{
				File.Create(PM_path).Close();
				PublicResource.WorldClass.Period_Models = new List<Period_Model>();
			}
			else
			{
				PublicResource.DecodePeriodModels(PM_path);
			}

			string SS_path = PublicResource.ParameterPath + "SectionSet.tou";
			if (!File.Exists(SS_path))
			{
				File.Create(SS_path).Close();
				PublicResource.WorldClass.section_set = new List<Section_Unit>();
			}
			else
			{
				PublicResource.DecodeSectionSet(SS_path);
				// Sec_Default is replaced only when the section file exists and holds at least one
				// entry; otherwise it keeps its current value.
				if (PublicResource.WorldClass.section_set.Count > 0)
					PublicResource.Sec_Default = PublicResource.WorldClass.section_set[0];
			}

			string CS_path = PublicResource.ParameterPath + "CenterLineSet.tou";
			if (!File.Exists(CS_path))
			{
				File.Create(CS_path).Close();
				PublicResource.WorldClass.centerLine_set = new List<CenterLine_Unit>();
			}
			else
			{
				PublicResource.DecodeCenterLineSet(CS_path);
			}

			PublicResource.CheckSetting();
		}

		public void MessageShow(string message)
		{

			RisMessageBoxBroadCastEvent(message);
		}
        #region///
        public ObservableCollection<string> OPage
		{
			get { return opage; }
			set
			{
				opage = value;
				RisPropertyChanged("OPage");
			}
		}

		private string nowpage = "项目页";
		public string NowPage
		{
			get { return nowpage; }
			set
			{
				// There is no equality check, so assigning the same page raises the event again.
				// With no subscribers the null-conditional call does nothing.
				nowpage = value;
				RisPropertyChanged("NowPage");
				UpdateNowPage(nowpage);
			}
		}
        #endregion

	}
}
