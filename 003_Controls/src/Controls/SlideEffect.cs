/*
 * Plays a blocking slide transition between two canvases lasting 400 units of
 * SystemManager.GetTickCount, drawing into one PictureBox that is shared through static fields.
 * Each frame shifts the outgoing image within itself by the distance gained since the previous
 * frame, while the incoming image is drawn at its growing offset. A final frame draws the new
 * image whole before canvas2 is shown and started and both images are disposed.
 */
using System;

using System.Windows.Forms;
using System.Drawing;

using Helpers;
using Controls;

namespace Controls
{
	class SlideEffect
	{
		private static int Pos = 0;
		private static Image bmp1, bmp2;
		private static PictureBox _pict;

		public static void Slide(DrivingCanvas canvas1, DrivingCanvas canvas2, PictureBox pict, Direction direction)
		{
            Pos = 0;
            _pict = pict;
            canvas1.Stop();
            bmp1 = canvas1.GetImage();
			canvas2.Initialize();
			canvas2.LoadSettings();
            bmp2 = canvas2.GetImage();
            _pict.Image = bmp1;
            if (canvas1.IsDispsible())
            {
                canvas1.Dispose();
            }
            else
            {
                canvas1.Hide();
            }
			long t = 400;
			long t0 = SystemManager.GetTickCount();
			int pos0 = 0;
			Graphics g = Graphics.FromImage(_pict.Image);
			while (SystemManager.GetTickCount() - t0 < t)
			{
				switch (direction)
				{
					case Direction.Left:
						// Pos grows linearly with elapsed time: with a 240-pixel image, 100 ticks
						// in gives 60, so bmp2 is drawn at -180.
						Pos = (int)((SystemManager.GetTickCount() - t0) * bmp1.Width / t);
						g.DrawImage(bmp1, Pos - pos0, 0);
						g.DrawImage(bmp2, Pos - bmp2.Width, 0);
						pos0 = Pos;
						break;

					case Direction.Right:
						Pos = (int)((SystemManager.GetTickCount() - t0) * bmp1.Width / t);
						g.DrawImage(bmp1, -Pos - pos0, 0);
						g.DrawImage(bmp2, -Pos + bmp2.Width, 0);
						pos0 = -Pos;
						break;

					case Direction.Up:
						Pos = (int)((SystemManager.GetTickCount() - t0) * bmp1.Height / t);
						g.DrawImage(bmp1, 0, Pos - pos0);
						g.DrawImage(bmp2, 0, Pos - bmp2.Height);
						pos0 = Pos;
						break;

					case Direction.Down:
						Pos = (int)((SystemManager.GetTickCount() - t0) * bmp1.Height / t);
						g.DrawImage(bmp1, 0, -Pos - pos0);
						g.DrawImage(bmp2, 0, -Pos + bmp2.Height);
						pos0 = -Pos;
						break;
				}
				UpdatePict();
			}
			g.DrawImage(bmp2, 0, 0);
			UpdatePict();
			canvas2.Show();
			canvas2.Start();
			g.Dispose();
			bmp1.Dispose();
			bmp2.Dispose();
			GC.Collect();
		}

		/// <summary>
		/// Uses the PictureBox stored by Slide, so it only works after Slide has run.
		/// </summary>
		public static void UpdatePict()
		{
			_pict.Image = _pict.Image;
			_pict.Update();
		}
	}
}
