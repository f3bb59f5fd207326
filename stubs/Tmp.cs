// THROW-AWAY (not committed)
namespace Faro_Control {
 public class ConnectParam { public string IP {get;set;} public string Key{get;set;} }
 public class InitializeParam { public string RemoteScanStoragePath{get;set;} public string ScanBaseName{get;set;} }
 public class FaroOperator { public int Connect_onekey(ConnectParam c)=>0; public bool Initialize_onekey(InitializeParam p)=>true; public bool Start_onekey()=>true; public void Pause(){} public void Stop(){} public void ShutDown(){} public void Dispose(){} }
}
namespace OpenCvSharp.CPlusPlus {
 public struct MatType { public static MatType CV_8UC1, CV_8UC3; }
 public struct Scalar { public static Scalar White; }
 public struct Vec3b { public Vec3b(byte a, byte b, byte c){} }
 public struct Size { public Size(int w,int h){Width=w;Height=h;} public int Width{get;set;} public int Height{get;set;} }
 public struct Point { public int X, Y; }
 public class Mat { public Mat(Size s, MatType t){} public Mat(Size s, MatType t, Scalar c){} public void SetArray<T>(int r,int c,T[,] d){} public void Set<T>(int r,int c,T v){} public void CopyTo(Mat m){} }
 public static class Cv2 { public static void Resize(Mat a, Mat b, Size s, double fx=0, double fy=0){} public static bool ImWrite(string f, Mat m)=>true; }
}
