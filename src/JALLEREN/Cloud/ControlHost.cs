/*
 * Hosts a native render window in WPF and fills it with a fixed sample cloud. BuildWindowCore
 * builds 100 points, creates a static child container at the stored size and creates the render
 * window inside it. It then starts a separate thread that shows the window and adds the points
 * from the calling thread. Messages pass through unhandled, and teardown destroys the container
 * window.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Interop;

/// <summary>
/// win32控件宿主，继承自 HwndHost
/// C# 创建Win32窗口（父类窗口和子类窗口）主要步骤：
///     1. 注册窗口类 (RegisterClass)，保存窗口信息；
///     2. 窗口对象创建：创建窗口对象时，WM_CREATE 消息会发送，我们可以在处理 WM_CREATE 消息中创建子窗口；
///     3. 一般要求返回成功，这样窗口对象创建成功，然后会发送一系列消息，如 WM_PAINT；
///     4. 为了让窗口应用程序一直运行，需要添加一个消息循环。
/// </summary>
namespace JALLEREN.Cloud
{
    public class ControlHost : HwndHost
    {
        //窗口及子窗口属性
        internal const int
            WsChild = 0x40000000,
            WsVisible = 0x10000000,
            LbsNotify = 0x00000001,
            HostId = 0x00000002,
            ListboxId = 0x00000001,
            WsVscroll = 0x00200000,
            WsBorder = 0x00800000;

        private readonly int _hostHeight;
        private readonly int _hostWidth;
        private IntPtr _hwndHost;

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


        [DllImport("user32.dll", EntryPoint = "DestroyWindow", CharSet = CharSet.Unicode)]
        internal static extern bool DestroyWindow(IntPtr hwnd);

        /// <summary>
        /// This entry point takes only a parent handle, unlike the sized createWidgetByHWND used by
        /// CloudControlHost.
        /// </summary>
        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "createRenderWindow")]
        internal static extern IntPtr createRenderWindow(IntPtr parentHwnd);

        /// <summary>
        /// Called on its own thread through showRenderThread.
        /// </summary>
        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "showRenderWindow")]
        private static extern void showRenderWindow(IntPtr renderWindow);

        [DllImport("C:\\Program Files (x86)\\VTK\\PointCloudViewDLL.dll",
            EntryPoint = "addPointCloud")]
        private static extern IntPtr add_point_cloud(IntPtr renderWindowHandle, Point[] points, int pointCount);

        public ControlHost(double height, double width)
        {
            // The casts truncate toward zero, so a width of 300.9 becomes 300.
            _hostHeight = (int)height;
            _hostWidth = (int)width;
        }

        /// <summary>
        /// Set to zero in BuildWindowCore and given no other value in this class.
        /// </summary>
        public IntPtr HwndListBox { get; private set; }



        /// <summary>
        /// Thread entry point; ParameterizedThreadStart delivers its argument as object, so it is
        /// unboxed back to IntPtr.
        /// </summary>
        public static void showRenderThread(object renderWindow)
        {
            showRenderWindow((IntPtr)renderWindow);
        }
        /// <summary>
        /// 这一步应该给窗口创建操作添加 'WS_CHILD'标记 调用CreateWindow时传递 ‘WS_CHILD’参数
        /// </summary>
        /// <param name="hwndParent"></param>
        /// <returns></returns>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            HwndListBox = IntPtr.Zero;
            _hwndHost = IntPtr.Zero;
            Point[] points = new Point[100];
            // Sample data: point i sits at (i, i, i) with color byte i, giving a diagonal from 0
            // to 99.
            for (int i = 0; i < points.Length; i++)
            {
                points[i].x = i;
                points[i].y = i;
                points[i].z = i;
                points[i].c = (byte)i;
            }
            //创建容器，用于承载 Render Window窗口对象
            _hwndHost =
                CreateWindowEx(0, "static", "",
                    WsChild | WsVisible,
                    0, 0,
                    _hostWidth, _hostHeight,
                    hwndParent.Handle,
                    (IntPtr)HostId,
                    IntPtr.Zero,
                    0);

            //创建 Render Window 子窗口
            IntPtr renderWindow = createRenderWindow(_hwndHost);

            //新建一个线程，显示窗口
            Thread showThread = new Thread(new ParameterizedThreadStart(showRenderThread));
            // Start returns immediately, so the points below may be added while the show thread is
            // already running.
            showThread.Start(renderWindow);
            //添加点云数据
            IntPtr actor = add_point_cloud(renderWindow, points, points.Length);

            return new HandleRef(this, _hwndHost);
        }

        /// <summary>
        ///     消息回放函数
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every message is left marked unhandled and zero is returned, without calling the
            // base implementation.
            handled = false;
            return IntPtr.Zero;
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // Only the container window is destroyed here; no native close call is made for the
            // render window.
            DestroyWindow(hwnd.Handle);
        }
    }
}
