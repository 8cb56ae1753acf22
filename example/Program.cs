using System;
using System.Drawing;
using LprWrapperSharp;

class Program
{
    static void Main(string[] args)
    {
        using (LprRecognizer recognizer = new LprRecognizer())
        {
            foreach (string path in args)
            {
                using (Bitmap bitmap = new Bitmap(path))
                {
                    foreach (RecognizeResult plate in recognizer.RecogImage(bitmap, 10))
                    {
                        Console.WriteLine(path + " " + plate.License + " " + plate.Location);
                    }
                }
            }
        }
    }
}
