/*
 * Writes measurement data as image files with OpenCvSharp. 8-bit grayscale arrays are saved as
 * they are or first resized to a 36:15 shape. Float samples are painted as BGR pixels, with colors
 * chosen from ColorPicker value bands.
 */
using System;
using System.Collections.Generic; 
using System.Windows;
using System.Linq; 
using SYVIREN_ZY.FlyGo;
using OpenCvSharp.CPlusPlus;
using TOUModel;
using Point = OpenCvSharp.CPlusPlus.Point;
using Size = OpenCvSharp.CPlusPlus.Size;

namespace JALLEREN.Tool
{
    public class GetPhoto
    {
        /// <summary>
        /// 将灰度图缩放后存储
        /// </summary>
        public void GetPic(byte[,] Color, int width, int height, string saveFirstPhoto, out double xScale, out double yScale)
        {
            using Mat photo = new Mat(new Size(width, height), MatType.CV_8UC1);
            photo.SetArray(0, 0, Color);
            // Integer division forces a 36:15 shape: width 1000 and height 400 give step max(27,
            // 26) = 27, a 972 × 405 image, xScale 0.972 and yScale 1.0125.
            int step = Math.Max(width / 36, height / 15);
            var dsize = new Size() { Height = step * 15, Width = step * 36 };
            Cv2.Resize(photo, photo, dsize, 0, 0);
            xScale = dsize.Width * 1.0 / width;
            yScale = dsize.Height * 1.0 / height;
            Cv2.ImWrite(saveFirstPhoto, photo);
        }

        public void GetPic(byte[,] Color, int width, int height, double[,] R, string saveFirstPhoto, out double xScale, out double yScale, out List<ball> lball)
        {
            using Mat photo = new Mat(new Size(width, height), MatType.CV_8UC1);
            photo.SetArray(0, 0, Color);
            LookBall lb = new LookBall();
            using Mat MatInput = new Mat(new Size(width, height), MatType.CV_8UC1);
            // GetBall receives its own Mat copied before the resize, so it works on the full-size
            // pixels.
            photo.CopyTo(MatInput);
            lb.GetBall(MatInput, width, height, R, out lball);
            int step = Math.Max(width / 36, height / 15);
            var dsize = new Size() { Height = step * 15, Width = step * 36 };
            Cv2.Resize(photo, photo, dsize, 0, 0);
            xScale = dsize.Width * 1.0 / width;
            yScale = dsize.Height * 1.0 / height;
            Cv2.ImWrite(saveFirstPhoto, photo);
        }
        public void GetPic(byte[,] Color, int width, int height, string savepath)
        {
            using Mat photo = new Mat(new Size(width, height), MatType.CV_8UC1);
            photo.SetArray(0, 0, Color);
            Cv2.ImWrite(savepath, photo);
        }
        /// <summary>
        /// 将处理得到的彩色二维数组数据保存成图片
        /// </summary>
        public void GetCQPic(string path, float[] data_x, double[] data_y, float[] data_ω, float[] XY, double ωMin, double ωMax,double expand)
        {
            // XY[0] and XY[1] give the rounded offset subtracted from every sample, XY[2] and
            // XY[3] the far edge, and XY[4] the sample count: XY[0] = 1.2, XY[2] = 5.0 and expand
            // 10 give an offset of 12 and a width of 38 + 1 = 39 pixels.
            int yOffSet = (int)(XY[1] * expand + .5);
            int xOffSet = (int)(XY[0] * expand + .5);
            int picHeight = (int)(XY[3] * expand + .5) - yOffSet;
            int picWidth = (int)(XY[2] * expand + .5) - xOffSet;
            using Mat photo = new Mat(new Size(picWidth + 1, picHeight + 1), MatType.CV_8UC3, Scalar.White);
            Vec3b lastColor = new Vec3b(255, 255, 255);
            var colorMap = PublicResource.Setting.OU_ColorMap.OrderBy(l => l.left_limit).ToList();
            for (int i = 0; i < XY[4]; i++)
            {
                if (!(data_ω[i] > ωMax || data_ω[i] < ωMin))
                {
                    int row = (int)(data_y[i] * expand + 0.5) - yOffSet;
                    int col = (int)(data_x[i] * expand + 0.5) - xOffSet;
                    for (int j = 0; j < colorMap.Count; j++)
                    {
                        ColorPicker cpTemp = colorMap[j];
                        // The first band whose right_limit exceeds the value gives its color. A
                        // value above every band keeps the previous sample's color, or white for
                        // the first sample, while values outside ωMin to ωMax leave their pixel
                        // white.
                        if (data_ω[i] < cpTemp.right_limit)
                        {
                            lastColor = new Vec3b(cpTemp.B, cpTemp.G, cpTemp.R);
                            break;
                        }
                    }
                    photo.Set(row, col, lastColor);
                }                    
            }
            Cv2.ImWrite(path, photo);
        }

        public void GetComparePic(string savepath, int width, int height, float[,] Ds, List<ColorPicker> lcp)
        {
            using Mat photo = new Mat(new Size(width + 1, height + 1), MatType.CV_8UC3, Scalar.White);
            Vec3b lastColor = new Vec3b(255, 255, 255);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Cells equal to 999 are skipped and stay white.
                    if (Ds[x, y] == 999)
                        continue;
                    for (int z = 1; z < lcp.Count; z++)
                    {
                        // The first band from index 1 whose left_limit is at least the value
                        // selects the band before it: with limits 0, 1 and 2, a value of 1.5 takes
                        // band 1, and a value of 3 takes the last band.
                        if (Ds[x,y]<=lcp[z].left_limit)
                        {
                            lastColor = new Vec3b(lcp[z - 1].B, lcp[z - 1].G, lcp[z - 1].R);
                            break;
                        }
                        else if(z==lcp.Count-1)
                            lastColor = new Vec3b(lcp[z].B, lcp[z].G, lcp[z].R);
                    }
                    photo.Set(y, x, lastColor);
                }
            }
            Cv2.ImWrite(savepath, photo);

        }
    }
}
