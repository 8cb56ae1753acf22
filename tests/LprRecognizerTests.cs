using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using LprWrapperSharp;
using Xunit;

public class LprRecognizerTests
{
    readonly LprRecognizer recognizer = new LprRecognizer();

    static Bitmap Plates(bool upsideDown = false)
    {
        Bitmap bitmap = new Bitmap(400, 200);
        using (Graphics g = Graphics.FromImage(bitmap))
        using (Font font = new Font(FontFamily.GenericMonospace, 28, FontStyle.Bold))
        {
            g.Clear(Color.White);
            if (upsideDown)
            {
                g.Transform = new Matrix(1, 0, 0, -1, 0, bitmap.Height);
            }
            g.DrawString("ABC 1234", font, Brushes.Black, 20, 20);
            g.DrawString("XYZ 987", font, Brushes.Black, 20, 120);
        }
        return bitmap;
    }

    [Fact]
    public void ReadsEveryPlateTopFirstUpToTheMaximum()
    {
        RecognizeResult[] plates = recognizer.RecogImage(Plates(), 10);
        Assert.Equal(new[] { "ABC1234", "XYZ987" }, Array.ConvertAll(plates, p => p.License));
        Assert.InRange(plates[0].Location.Y, 15, 40);
        Assert.InRange(plates[1].Location.Y, 115, 140);
        Assert.Single(recognizer.RecogImage(Plates(), 1));
        recognizer.Dispose(); recognizer.Dispose();
    }

    [Fact]
    public void ReadsThePlateInsideTheRegion()
    {
        Bitmap bitmap = Plates();
        Assert.Equal("ABC1234", recognizer.RecogImage(bitmap).License);
        RecognizeResult plate = recognizer.RecogImage(bitmap, new Rectangle(0, 100, 400, 100));
        Assert.Equal("XYZ987", plate.License);
        Assert.InRange(plate.Location.Y, 115, 140);
        Assert.Null(recognizer.RecogImage(bitmap, new Rectangle(300, 0, 100, 200)).License);
        Assert.Throws<Exception>(() => recognizer.RecogImage(bitmap, new Rectangle(500, 0, 100, 100)));
    }

    [Fact]
    public void ReadsAnUpsideDownImageOnceVerticalFlippedIsSet()
    {
        recognizer.SetImageFormat(ImageFormat.BGR, true, true);
        Assert.Equal("ABC1234", recognizer.RecogImage(Plates(true)).License);
    }
}
