/*
 * Edits one section element as text fields and then writes it into Sec. Ini starts a new element
 * whose start point continues from the previous element's end, while Ini2 loads an existing
 * element for editing. Check parses the text into Sec and chooses its kind from Type and
 * Isover180. Changing Type also switches IsCanR, so the radius input is enabled only for the curve
 * type.
 */
using Math_House;
using System;
using System.Collections.Generic;
using TOUPublic.Public.Tool;

namespace JALLEREN.WindowPageBLL
{
	public class AddSecUnitBLL:NotityHelper
	{
		public Section_element Sec = new Section_element();
		private string startx = "";
		private string starty = "";
		private string endx = "";
		private string endy = "";
		private string r = "";
		private double length = 0;

		private List<string> type_ds = new List<string>();
		private string type = "直线";
		private bool iscanR = false;
		private bool isover180 = false;
		/// <summary>
		/// Sec becomes a fresh element. With a null sec the start fields stay as they are and Sec
		/// keeps default coordinates.
		/// </summary>
		public void Ini(Section_element sec)
		{
			Type_Ds.Add("直线");
			Type_Ds.Add("圆曲线");
			Sec = new Section_element();
			if (sec != null)
			{
				Start_x = sec.End_x.ToString();
				Start_y=sec.End_y.ToString();
				Sec.Start_x = sec.End_x;
				Sec.Start_y = sec.End_y;
			}

		}
		/// <summary>
		/// Sec is set to the same instance as sec, so a later Check writes straight into the
		/// element that was passed in. strlin maps to the "直线" type, cicur maps to a curve with
		/// Isover180 false, and any other kind maps to a curve with Isover180 true.
		/// </summary>
		public void Ini2(Section_element sec)
		{
			Type_Ds.Add("直线");
			Type_Ds.Add("圆曲线");
			Sec = new Section_element();
			if (sec != null)
			{
				Sec = sec;
				Start_x = sec.Start_x.ToString();
				Start_y = sec.Start_y.ToString();
				End_x = sec.End_x.ToString();
				End_y = sec.End_y.ToString();
				if (Sec.kind == Kind_se.strlin)
				{
					IsCanR = false;
					Type = "直线";
				}
				else if (Sec.kind == Kind_se.cicur)
				{
					IsCanR = true;
					Type = "圆曲线";
					R = sec.R.ToString();
					Isover180 = false;
				}
				else
				{
					IsCanR = true;
					Type = "圆曲线";
					R = sec.R.ToString();
					Isover180 = true;
				}
			}
		}
		public bool Check()
		{
			try
			{
				double start_x = Convert.ToDouble(Start_x), start_y = Convert.ToDouble(Start_y);
				double end_x = Convert.ToDouble(End_x), end_y = Convert.ToDouble(End_y);
				// For "直线" the R text is never parsed, so a blank radius field is allowed. All
				// parsing finishes before any field of Sec is written, so a bad number leaves Sec
				// unchanged.
				double radius = Type == "直线" ? Sec.R : Convert.ToDouble(R);
				Sec.Start_x = start_x;
				Sec.Start_y = start_y;
				Sec.End_x = end_x;
				Sec.End_y = end_y;
				if (Type == "直线")
				{
					Sec.kind = Kind_se.strlin;
				}
				else
				{
					// The radius is stored only for curves; a straight element keeps whatever R it
					// already had.
					Sec.R = radius;
					if (Isover180)
						Sec.kind = Kind_se.cicur2;
					else
						Sec.kind = Kind_se.cicur;
				}
				return true;
			}
			catch
			{
				// Any parse exception, such as empty text or "1,2a", ends up here: the user sees a
				// message and Check returns false.
				RisMessageBoxBroadCastEvent("请检查数据格式（应为数字）");
				return false;
			}
		}
		public string Start_x
		{
			get { return startx; }
			set
			{
				startx = value;
				RisPropertyChanged("Start_x");
			}
		}
		public string Start_y
		{
			get { return starty; }
			set
			{
				starty = value;
				RisPropertyChanged("Start_y");
			}
		}
		public string End_x
		{
			get { return endx; }
			set
			{
				endx = value;
				RisPropertyChanged("End_x");
			}
		}
		public string End_y
		{
			get { return endy; }
			set
			{
				endy = value;
				RisPropertyChanged("End_y");
			}
		}

		public string R
		{
			get { return r; }
			set
			{
				r = value;
				RisPropertyChanged("R");
			}
		}
		public double Length 
		{ 
			get { return length; } 
			set 
			{ 
				length = value;
				RisPropertyChanged("Length");
			} 
		}

		public List<string> Type_Ds
		{
			get { return type_ds; }
			set
			{
				type_ds = value;
				RisPropertyChanged("Type_Ds");
			}
		}
		public string Type
		{
			get { return type; }
			set
			{
                if (type != value)
                {
                    type = value;
                    RisPropertyChanged("Type");
                    // Any type other than "直线" enables radius input. The check sits inside the
                    // change test, so setting the same type again leaves IsCanR alone.
                    if (type != "直线")
                    {
                        IsCanR = true;
                    }
                    else
                        IsCanR = false;
                }
            }
		}
		public bool IsCanR
		{
			get { return iscanR; }
			set
			{
				iscanR = value;
				RisPropertyChanged("IsCanR");
			}
		}
		public bool Isover180
		{
			get { return isover180; }
			set
			{
				isover180 = value;
				RisPropertyChanged("Isover180");
			}
		}

	}
}
