/*
 * Hosts a native point-cloud render window inside a WPF layout and exposes the native viewer
 * library's functions as instance methods bound to that window. The constructor records the size
 * and allocates two unmanaged buffers. WPF then calls BuildWindowCore, which creates a static
 * child container, builds the render window inside it and registers the pick and line callbacks.
 * Picking and line drawing write into those buffers, and a pick raises getPoint_even through
 * callbackTest. Point-cloud actors are tracked by name in actorsMap, polylines by name on the
 * native side, and DestroyWindowCore closes the render window and frees both buffers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace JALLEREN.Cloud
{
    public class CloudControlHost : HwndHost
    {
        #region constant

        /// <summary>
        /// Win32 style bits and IDs; WsChild and WsVisible make the container a visible child of
        /// the WPF parent, and HostId is passed as hMenu, which for a child window serves as its
        /// control ID.
        /// </summary>
        internal const int
            WsChild = 0x40000000,
            WsVisible = 0x10000000,
            LbsNotify = 0x00000001,
            HostId = 0x00000002,
            ListboxId = 0x00000001,
            WsVscroll = 0x00200000,
            WsBorder = 0x00800000;

        #endregion

        #region win32 api function

        [DllImport("user32.dll", EntryPoint = "DestroyWindow", CharSet = CharSet.Unicode)]
        internal static extern bool DestroyWindow(IntPtr hwnd);

        /// <summary>
        /// The last parameter is marshalled as the creation data pointer; callers in this class
        /// pass 0.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "CreateWindowEx", CharSet = CharSet.Unicode)]
        internal static extern IntPtr CreateWindowEx(int dwExStyle,
            string lpszClassName,
            string lpszWindowName,
            int style,
            int x, int y,
            int width, int height,
            IntPtr hwndParent,
            IntPtr hMenu,
            IntPtr hInst,
            [MarshalAs(UnmanagedType.AsAny)] object pvParam);

        #endregion

        #region link c language

        /// <summary>
        /// The native side takes height before width, the reverse of CreateWindowEx, so
        /// BuildWindowCore passes the stored size in that order.
        /// </summary>
        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "createWidgetByHWND")]
        internal static extern IntPtr createRenderWindow(IntPtr parentHwnd, int height, int width);

        /// <summary>
        /// Returns the actor handle that addPointCloud stores in actorsMap for later removal;
        /// callers pass the array length as pointCount.
        /// </summary>
        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "addPointCloud")]
        internal static extern IntPtr addPoints(IntPtr renderWindowHandle, Point[] points, int pointCount);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "addRGBPointCloud")]
        internal static extern IntPtr addRGBPointCloud(IntPtr renderWindowHandle, PointRGB[] points, int pointCount);

        /// <summary>
        /// Native code keeps and later calls the delegate passed here, so the caller must hold it
        /// in a field; a delegate referenced only from native code can be garbage collected.
        /// </summary>
        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "setPickPointCallback")]
        internal static extern IntPtr setPickPointCallBack(IntPtr renderWindowHandle,
            CloudControlHost.pickPointCallback callback);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "setDrawLineCallback")]
        internal static extern IntPtr setDrawLineCallback(IntPtr renderWindowHandle,
            CloudControlHost.drawLineCallback callback);

        /// <summary>
        /// point is the unmanaged buffer the native side fills with the picked point, which
        /// getPickPointInfo reads back as a PointRGB.
        /// </summary>
        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "pickPoint")]
        internal static extern void pickPoint(IntPtr renderWindow, IntPtr point, bool showTxt = false);

        /// <summary>
        /// ref PointXYZ passes a pointer to the first array element, and pointCount tells the
        /// native side how many consecutive points to read from it.
        /// </summary>
        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "tunnelPerspective")]
        internal static extern void toTunnelPerspective(IntPtr renderWindowHandle, ref PointXYZ points, int pointCount,
            double moveSpeed);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "canclePickPoint")]
        internal static extern void canclePickPoint(IntPtr renderWindow);

        /// <summary>
        /// linePtr is the buffer the native side fills with a PcvLine when a line is drawn.
        /// </summary>
        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "drawLine")]
        internal static extern void drawLine(IntPtr renderWindow, IntPtr linePtr, bool showText = false);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "cancleDrawLine")]
        internal static extern void cancleDrawLine(IntPtr renderWindow);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "removeActor")]
        internal static extern void removeActor(IntPtr renderWindow, IntPtr actor);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "closeRenderWindow")]
        internal static extern void closeRenderWindow(IntPtr renderWindowHandle);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "getMouseWheelScaleRatio")]
        internal static extern double getMouseWheelScaleRatio(IntPtr renderWindowHandle);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "setMouseWheelScaleRatio")]
        internal static extern void setMouseWheelScaleRatio(IntPtr renderWindowHandle, double scaleRatio);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "setRenderWindowSize")]
        internal static extern void setRenderWindowSize(IntPtr renderWindowHandle, int height, int width);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "setPickPointTextFontSize")]
        internal static extern void setPickPointTextFontSize(IntPtr renderWindowHandle, int fontSize);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "getPickPointTextFontSize")]
        internal static extern int getPickPointTextFontSize(IntPtr renderWindowHandle);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "standPerspective")]
        internal static extern int toStandPerspective(IntPtr renderWindowHandle, double x = 0, double y = 0,
            double z = 0);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "normalPerspective")]
        internal static extern int toNormalPerspective(IntPtr renderWindowHandle);

        /// <summary>
        /// Lines are keyed by lineName on the native side, so removePolyLine must be given the same
        /// name; addLine does not keep the returned pointer.
        /// </summary>
        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "addPolyLine")]
        internal static extern IntPtr addPolyLine(IntPtr parentHwnd, string lineName, ref PointXYZ points,
            int pointCount, byte r, byte g, byte b);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "removePolyLine")]
        internal static extern bool removePolyLine(IntPtr parentHwnd, string lineName);

        #endregion

        #region private property

        /// <summary>
        /// The static container window made in BuildWindowCore; it parents the render window and is
        /// the handle WPF hosts.
        /// </summary>
        private IntPtr _hwndHost;
        /// <summary>
        /// Size from the constructor, used only when the windows are built; changeSize does not
        /// update these values.
        /// </summary>
        private int _hostHeight;
        private int _hostWidth;
        /// <summary>
        /// Maps caller-chosen names to native actor handles so actors can be removed by name; names
        /// must be unique because Dictionary.Add throws on a duplicate.
        /// </summary>
        private Dictionary<string, IntPtr> actorsMap;
        private PointRGB _lastPickPointInfo;
        /// <summary>
        /// These fields keep both callback delegates reachable for the life of the host while
        /// native code can still invoke them.
        /// </summary>
        private pickPointCallback _pickpointCallBack;
        private drawLineCallback _drawLineCallback;

        #endregion

        #region public property

        /// <summary>
        /// the PointRGB structure information of latest node that selected in screen render
        /// </summary>
        public IntPtr pickPointInfo { get; private set; }

        /// <summary>
        /// Unmanaged buffer sized for one PcvLine, allocated in the constructor and freed in
        /// DestroyWindowCore.
        /// </summary>
        public IntPtr drawLineInfo { get; private set; }

        /// <summary>
        /// rander windows handle pointer
        /// </summary>
        public IntPtr renderWindow { get; private set; }

        /// <summary>
        /// Invoked with no arguments each time the native pick callback fires; handlers read the
        /// point through getPickPointInfo.
        /// </summary>
        public GetPoint getPoint_even;
        #endregion

        #region customer inner event

        /// <summary>
        /// Parameterless callback signatures; the picked or drawn data arrives in the preallocated
        /// buffers, not as arguments.
        /// </summary>
        public delegate void pickPointCallback();

        public delegate void drawLineCallback();

        #endregion   

        public void DoGetPoint()
        {
            getPoint_even?.Invoke();
        }
        /// <summary>
        /// Target of the native pick callback; it forwards to DoGetPoint so getPoint_even handlers
        /// run on whatever thread the native side calls from.
        /// </summary>
        public void callbackTest()
        {
            DoGetPoint();
        }

        /// <summary>
        /// Target of the native line callback; it copies the PcvLine that the native side wrote
        /// into drawLineInfo.
        /// </summary>
        public void drawLineCallbackFunction()
        {
            PcvLine lineInfo = (PcvLine)Marshal.PtrToStructure(drawLineInfo, typeof(PcvLine));
            double distance = lineInfo.distance;
            PointRGB point = lineInfo.point1;
        }

        /// <summary>
        /// Copies the current buffer contents into a managed PointRGB; the contents are undefined
        /// until the native side has written a pick, since AllocHGlobal does not zero memory.
        /// </summary>
        public PointRGB getPickPointInfo()
        {
            return (PointRGB)Marshal.PtrToStructure(pickPointInfo, typeof(PointRGB));
        }

        private bool _isRenderShow =false;
        /// <summary>
        /// init the host control of render windows
        /// </summary>
        /// <param name="height">height of host control</param>
        /// <param name="width">width of host control</param>
        public CloudControlHost(int height, int width)
        {
            _hostHeight = height;
            _hostWidth = width;
            actorsMap = new Dictionary<string, IntPtr>();
            pickPointInfo = IntPtr.Zero;
            // One buffer per host with room for a single PointRGB; each new pick overwrites it,
            // and DestroyWindowCore frees it.
            pickPointInfo = Marshal.AllocHGlobal(Marshal.SizeOf(default(PointRGB)));                          
                                                                                                          
            drawLineInfo = IntPtr.Zero;
            // Same lifetime as pickPointInfo, sized for one PcvLine.
            drawLineInfo = Marshal.AllocHGlobal(Marshal.SizeOf(default(PcvLine)));
        }

        public void changeSize(int height, int width)
        {
            // Resizes only the native render window; the static container and the stored
            // _hostHeight and _hostWidth keep their original values.
            setRenderWindowSize(renderWindow, height, width);
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            renderWindow = IntPtr.Zero;
            _hwndHost = IntPtr.Zero;

            // Creates the visible static container at the stored size as a child of the WPF
            // parent.
            _hwndHost =
                CreateWindowEx(0, "static", "",
                    WsChild | WsVisible,
                    0, 0,
                    _hostWidth, _hostHeight,
                    hwndParent.Handle,
                    (IntPtr)HostId,
                    IntPtr.Zero,
                    0);
            // Height comes before width here, matching the native signature.
            renderWindow = createRenderWindow(_hwndHost, _hostHeight, _hostWidth);

            // The delegates are stored before registration so nothing but these fields has to keep
            // them alive.
            _pickpointCallBack = new pickPointCallback(callbackTest);
            _drawLineCallback = new drawLineCallback(drawLineCallbackFunction);
            setPickPointCallBack(renderWindow, _pickpointCallBack);
            setDrawLineCallback(renderWindow, _drawLineCallback);
            
            // WPF hosts the static container, not the render window; the render window lives
            // inside it.
            return new HandleRef(this, _hwndHost);
        }

        /// <summary>
        /// enable GIS view pick the point by mouse
        /// </summary>
        public void enablePickPoint()
        {
            // Hands the native side the preallocated buffer and leaves showTxt at its default of
            // false.
            pickPoint(renderWindow, pickPointInfo);
        }

        public void enableDrawLine()
        {
            // Passes true for showText, unlike enablePickPoint, which uses the default of false.
            drawLine(renderWindow, drawLineInfo, true);
        }

        /// <summary>
        /// disable GIS view pick the point by mouse
        /// </summary>
        public void disablePickPoint()
        {
            canclePickPoint(renderWindow);
        }

        /// <summary>
        /// draw point in GIS view
        /// </summary>
        /// <param name="points">point cloud</param>
        /// <param name="name">actor name</param>
        public void addPointCloud(Point[] points, string name)
        {
            // A null array throws on points.Length before the native call is made.
            IntPtr actor = addPoints(renderWindow, points, points.Length);
            // On a duplicate name, Add throws after the native actor already exists, and that
            // actor is not entered in the map.
            actorsMap.Add(name, actor);
        }

        public void addPointCloud(PointRGB[] points, string name)
        {
            IntPtr actor = addRGBPointCloud(renderWindow, points, points.Length);
            actorsMap.Add(name, actor);
        }

        public void addLine(PointXYZ[] points, string name, byte r, byte g, byte b)
        {
            // ref points[0] needs at least one element, so an empty array throws
            // IndexOutOfRangeException; for an array, Count() equals Length.
            addPolyLine(renderWindow, name, ref points[0], points.Count(), r, g, b);
        }

        /// <summary>
        /// remove a line
        /// </summary>
        /// <param name="name">the name of the line</param>
        public bool removeLine(string name)
        {
            // Lines are not in actorsMap, so the result comes straight from the native lookup by
            // name.
            return removePolyLine(renderWindow, name);
        }

        /// <summary>
        /// remove an actor
        /// </summary>
        /// <param name="actorName">the name of the actor</param>
        public void removeActor(string actorName)
        {
            // The indexer throws KeyNotFoundException for an unknown name before any native call
            // is made, leaving the map unchanged.
            removeActor(renderWindow, actorsMap[actorName]);
            actorsMap.Remove(actorName);
        }

        public void cleanAllActor()
        {
            // Each actor is removed natively during the loop, and the map is cleared only
            // afterwards, because changing a Dictionary while enumerating it throws.
            foreach (IntPtr actor in actorsMap.Values)
            {
                removeActor(renderWindow, actor);
            }
            actorsMap.Clear();
        }

        /// <summary>
        /// close the render windows
        /// </summary>
        public void close()
        {
            // Setting the handle to zero makes a second close, and the later DestroyWindowCore,
            // skip closing it again.
            if (renderWindow != IntPtr.Zero)
            {
                closeRenderWindow(renderWindow);
                renderWindow = IntPtr.Zero;
            }
        }

        /// <summary>
        /// go to stand perspective
        /// </summary>
        /// <param name="x">(default to 0)x coordinate of stand view point </param>
        /// <param name="y">(default to 0)y coordinate of stand view point </param>
        /// <param name="z">(default to 0)z coordinate of stand view point </param>
        public void toStandPerspective(double x = 0, double y = 0, double z = 0)
        {
            // Overload resolution picks the static native method because the window handle comes
            // first; its int result is discarded.
            toStandPerspective(renderWindow, x, y, z);
        }

        /// <summary>
        /// go to normal perspective
        /// </summary>
        public void toNormalPerspective()
        {
            toNormalPerspective(renderWindow);
        }
        /// <summary>
        /// go to tunnel perspective which is exploration mode
        /// </summary>
        /// <param name="points">the route of walking</param>
        public void toTunnelPerspective(PointXYZ[] points)
        {
            // The move speed is fixed at 1.0; as in addLine, an empty route throws on points[0].
            toTunnelPerspective(renderWindow, ref points[0], points.Count(), 1.0);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // Skipped when close has already cleared the handle.
            if (renderWindow != IntPtr.Zero)
            {
                closeRenderWindow(renderWindow);
            }
            // Once these buffers are freed, getPickPointInfo and drawLineCallbackFunction read
            // freed memory, so neither may run after teardown.
            Marshal.FreeHGlobal(pickPointInfo);
            Marshal.FreeHGlobal(drawLineInfo);
            // Destroys the static container that BuildWindowCore returned to WPF.
            DestroyWindow(hwnd.Handle);
        }

        /// <summary>
        /// get the scale ratio of mouse wheel`s move
        /// </summary>
        /// <returns>the scale ratio of mouse wheel`s move</returns>
        public double getScaleSpeed()
        {
            return getMouseWheelScaleRatio(renderWindow);
        }

        /// <summary>
        /// set the scale ratio of mouse wheel`s move
        /// </summary>
        /// <param name="speed">ratio to scale</param>
        public void setScaleSpeed(double speed)
        {
            // Values below 0.1 are ignored and the current ratio stays; for example, 0.05 changes
            // nothing while 0.1 is applied.
            if (speed < 0.1)
            {

            }
            else setMouseWheelScaleRatio(renderWindow, speed);

        }

        /// <summary>
        /// set the pick point information font size
        /// </summary>
        /// <param name="textSize">information font size</param>
        public void setPickPointPositionTextSize(int textSize)
        {
            setPickPointTextFontSize(renderWindow, textSize);
        }

        /// <summary>
        /// get the pick point information font size
        /// </summary>
        /// <returns>information font size</returns>
        public int getPickPointPositionTextSize()
        {
            return getPickPointTextFontSize(renderWindow);
        }
    }
}
