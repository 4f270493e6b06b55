/*
 * STAND-IN for the signature pad's SDK control. The pad is a device and no registry serves its SDK,
 * so this plain class (not a Windows Forms control, so the service needs no display) holds only the
 * members that the service calls. It keeps a signature as strokes of points in logical tablet
 * units; there is no pen, so points reach it only through ImportSigFile. Until it is set up it draws
 * a 100 by 100 tablet on a 100 by 100 image.
 *
 * Its signature file is plain text: one stroke a line, each point "x,y", points parted by a space,
 * every line ending in "\n". ExportSigFile writes that form and ImportSigFile reads it back, so a
 * signature in that form round-trips byte for byte; tokens that are not a point are skipped.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Topaz
{
    public class SigPlusNET
    {
        private List<List<Point>> m_strokes = new List<List<Point>>();
        private int m_tabletState;
        private int m_imageFileFormat;
        private int m_imageXSize = 100;
        private int m_imageYSize = 100;
        private int m_imagePenWidth = 1;
        private int m_justifyMode;
        private int m_tabletXStart;
        private int m_tabletXStop;
        private int m_tabletYStart;
        private int m_tabletYStop;
        private int m_tabletLogicalXSize = 100;
        private int m_tabletLogicalYSize = 100;

        public Point Location { get; set; }
        public Size Size { get; set; }

        public void ClearTablet()
        {
            m_strokes.Clear();
        }

        public void SetTabletState(int state) { m_tabletState = state; }
        public void SetImageFileFormat(int format) { m_imageFileFormat = format; }
        public void SetImageXSize(int size) { m_imageXSize = size; }
        public void SetImageYSize(int size) { m_imageYSize = size; }
        public void SetImagePenWidth(int width) { m_imagePenWidth = width; }
        public void SetJustifyMode(int mode) { m_justifyMode = mode; }
        public void SetTabletXStart(int value) { m_tabletXStart = value; }
        public void SetTabletXStop(int value) { m_tabletXStop = value; }
        public void SetTabletYStart(int value) { m_tabletYStart = value; }
        public void SetTabletYStop(int value) { m_tabletYStop = value; }
        public void SetTabletLogicalXSize(int size) { m_tabletLogicalXSize = size; }
        public void SetTabletLogicalYSize(int size) { m_tabletLogicalYSize = size; }

        /// <summary>
        /// Counts the points of all strokes.
        /// </summary>
        public int NumberOfTabletPoints()
        {
            int count = 0;
            foreach (List<Point> stroke in m_strokes)
            {
                count += stroke.Count;
            }
            return (count);
        }

        /// <summary>
        /// Replaces the signature with the one in the file.
        /// </summary>
        public void ImportSigFile(string fileName)
        {
            m_strokes.Clear();
            foreach (string line in File.ReadAllLines(fileName))
            {
                List<Point> stroke = new List<Point>();
                foreach (string token in line.Split(' '))
                {
                    string[] xy = token.Split(',');
                    int x, y;
                    if ((xy.Length == 2) && int.TryParse(xy[0], out x) && int.TryParse(xy[1], out y))
                    {
                        stroke.Add(new Point(x, y));
                    }
                }
                if (stroke.Count > 0)
                {
                    m_strokes.Add(stroke);
                }
            }
        }

        /// <summary>
        /// Writes the signature to the file.
        /// </summary>
        public void ExportSigFile(string fileName)
        {
            StringBuilder text = new StringBuilder();
            foreach (List<Point> stroke in m_strokes)
            {
                text.Append(string.Join(" ", stroke.ConvertAll(p => p.X + "," + p.Y))).Append('\n');
            }
            File.WriteAllText(fileName, text.ToString());
        }

        /// <summary>
        /// Draws the strokes, scaled from the logical tablet size to the image size, in black on
        /// white. With image file format 4 the image is a JPEG, so Image.Save writes a JPEG file.
        /// </summary>
        public Image GetSigImage()
        {
            Bitmap bitmap = new Bitmap(m_imageXSize, m_imageYSize);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Pen pen = new Pen(Color.Black, m_imagePenWidth))
            {
                graphics.Clear(Color.White);
                foreach (List<Point> stroke in m_strokes)
                {
                    Point[] points = stroke.ConvertAll(p => new Point(
                        p.X * m_imageXSize / m_tabletLogicalXSize,
                        p.Y * m_imageYSize / m_tabletLogicalYSize)).ToArray();
                    if (points.Length > 1)
                    {
                        graphics.DrawLines(pen, points);
                    }
                }
            }
            if (m_imageFileFormat != 4)
            {
                return (bitmap);
            }
            MemoryStream jpeg = new MemoryStream();
            bitmap.Save(jpeg, ImageFormat.Jpeg);
            bitmap.Dispose();
            return (Image.FromStream(jpeg));
        }
    }
}
