/*
 * View-model for editing target-ball control points. Cir_Coordes holds the points, Selection_cir
 * holds the chosen one, and isSave records whether the list has been saved. The lower-case x/y/z
 * properties share their backing fields with X1/Y1/Z1, and name shares the public field color1.
 * Every setter raises notifications through the base class.
 */
using Math_House;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TOUModel;
using TOUPublic.Public.Tool;

namespace JALLEREN.WindowPageBLL
{
    public class Add_BallCoordBLL:NotityHelper
    {
		/// <summary>
		/// Set to false by Ini and whenever Cir_Coordes is replaced with a different collection;
		/// nothing in this class sets it to true.
		/// </summary>
		public bool isSave = false;

		private ObservableCollection<ControlPoint> circle_coords = new ObservableCollection<ControlPoint>();
		public ObservableCollection<ControlPoint> Cir_Coordes
		{
			get { return circle_coords; }
			set
			{
				if (circle_coords != value)
				{
					circle_coords = value;
					RisPropertyChanged("Cir_Coordes");
					isSave = false;
				}
			}
		}

		private ControlPoint selection_cir= new ControlPoint();
		/// <summary>
		/// A null assignment, for example when a bound list clears its selection, is ignored, so
		/// the last selected point is kept.
		/// </summary>
		public ControlPoint Selection_cir
		{
			get { return selection_cir; }
			set
			{
				if (value != null)
				{
					selection_cir = value;
					RisPropertyChanged("Selection_cir");
				}
			}
		}
		public void Ini(List<ControlPoint> controlPoints)
		{
			// A new collection is assigned through the setter, which raises the change
			// notification and clears isSave. The items are then added to the collection, which
			// notifies on its own. A null list throws when the foreach starts.
			Cir_Coordes = new ObservableCollection<ControlPoint>();
			foreach (var item in controlPoints)
			{
				Cir_Coordes.Add(item);
			}
			isSave = false;
        }

		public void MessageShow(string str)
		{
			RisMessageBoxBroadCastEvent(str);
		}

		private double x1=0;
		/// <summary>
		/// x and X1 share x1, so setting x notifies only "x" and setting X1 notifies only "X1"; a
		/// binding on one does not refresh when the other is set. NaN is rejected here but not by
		/// X1.
		/// </summary>
		public double x
		{
			get { return x1; }
			set
			{
				if (!double.IsNaN(value))
				{
					x1 = value;
					RisPropertyChanged("x");
				}
			}
		}
		private double y1 = 0;
		public double y
		{
			get { return y1; }
			set
			{
				if (!double.IsNaN(value))
				{
					y1 = value;
					RisPropertyChanged("y");
				}
			}
		}
		private double z1 = 0;
		public double z
		{
			get { return z1; }
			set
			{
				if (!double.IsNaN(value))
				{
					z1 = value;
					RisPropertyChanged("z");
				}
			}
		}


        /// <summary>
        /// Reads and writes the public color1 field, whose default is "靶球1". Null values are
        /// ignored.
        /// </summary>
        public string name
        {
            get { return color1; }
            set
            {
                if (value != null)
                {
                    color1 = value;
                    RisPropertyChanged("name");
                }
            }
        }
        /// <summary>
        /// The second and third coordinate sets have their own fields and are not shared with
        /// x/y/z.
        /// </summary>
        private double x2=0;
        private double x3=0;
        private double y2=0;
        private double y3=0;
        private double z2=0;
        private double z3=0;

        public string color1 = "靶球1";
        public double X1
        {
            get { return x1; }
            set
            {
                x1 = value;
                RisPropertyChanged("X1");
            }
        }

        public double X2
        {
            get { return x2; }
            set
            {
                x2 = value;
                RisPropertyChanged("X2");
            }
        }
        public double X3
        {
            get { return x3; }
            set
            {
                x3 = value;
                RisPropertyChanged("X3");
            }
        }

        public double Y1
        {
            get { return y1; }
            set
            {
                y1 = value;
                RisPropertyChanged("Y1");
            }
        }

        public double Y2
        {
            get { return y2; }
            set
            {
                y2 = value;
                RisPropertyChanged("Y2");
            }
        }
        public double Y3
        {
            get { return y3; }
            set
            {
                y3 = value;
                RisPropertyChanged("Y3");
            }
        }
        public double Z1
        {
            get { return z1; }
            set
            {
                z1 = value;
                RisPropertyChanged("Z1");
            }
        }

        public double Z2
        {
            get { return z2; }
            set
            {
                z2 = value;
                RisPropertyChanged("Z2");
            }
        }
        public double Z3
        {
            get { return z3; }
            set
            {
                z3 = value;
                RisPropertyChanged("Z3");
            }
        }
    }
}
