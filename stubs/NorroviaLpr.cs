// Stand-in for the native Norrovia.Lpr licence-plate engine, which cannot be had here: it keeps
// the settings it is given and hands the reading of characters to Debian's tesseract command.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
namespace Norrovia.Lpr
{
    public enum ImageFormat { BGR, RGB, YUV422, YUV420COMPASS }

    public unsafe struct CLprRecognizer
    {
        public bool NightMode, VerticalFlipped, HasPadding;
        public uint PlateTypes;
        public ImageFormat Format;
        public sbyte* CharacterPriority;
    }

    public unsafe struct CLprResult
    {
        public fixed sbyte License[16];
        public Rectangle Location;
    }

    public static unsafe class Global
    {
        public static CLprRecognizer* @new()
        {
            CLprRecognizer* engine = (CLprRecognizer*)Marshal.AllocHGlobal(sizeof(CLprRecognizer));
            *engine = new CLprRecognizer { HasPadding = true };
            return engine;
        }

        public static void* delete(CLprRecognizer* engine, int flags)
        {
            Marshal.FreeHGlobal((IntPtr)engine);
            return engine;
        }

        public static void SetNightMode(CLprRecognizer* engine, bool nightMode)
        {
            engine->NightMode = nightMode;
        }

        public static void SetSpecialPlateType(CLprRecognizer* engine, uint types, bool enable)
        {
            engine->PlateTypes = enable ? engine->PlateTypes | types : engine->PlateTypes & ~types;
        }

        public static void SetImageFormat(CLprRecognizer* engine, ImageFormat format, bool verticalFlipped, bool hasPadding)
        {
            engine->Format = format;
            engine->VerticalFlipped = verticalFlipped;
            engine->HasPadding = hasPadding;
        }

        public static void SetCharacterPriority(CLprRecognizer* engine, sbyte* characters)
        {
            engine->CharacterPriority = characters;
        }

        public static int RecogImage(CLprRecognizer* engine, byte* bits, int width, int height, Rectangle* searchRegion, CLprResult* results, int* count)
        {
            Rectangle r = Rectangle.Intersect(*searchRegion, new Rectangle(0, 0, width, height));
            int depth = engine->Format <= ImageFormat.RGB ? 3 : 1;
            int stride = engine->HasPadding ? (width * depth + 3) / 4 * 4 : width * depth;
            Process tesseract = Process.Start(new ProcessStartInfo("tesseract", "stdin stdout tsv") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
            Stream pgm = tesseract.StandardInput.BaseStream;
            byte[] header = Encoding.ASCII.GetBytes("P5 " + r.Width + " " + r.Height + " 255\n");
            pgm.Write(header, 0, header.Length);
            for (int y = r.Top; y < r.Bottom; y++)
            {
                byte* row = bits + (engine->VerticalFlipped ? height - 1 - y : y) * stride;
                for (int x = r.Left; x < r.Right; x++)
                {
                    byte* pixel = row + x * depth;
                    pgm.WriteByte(depth == 3 ? (byte)((pixel[0] + pixel[1] + pixel[2]) / 3) : pixel[0]);
                }
            }
            pgm.Close();
            List<string> texts = new List<string>();
            List<Rectangle> boxes = new List<Rectangle>();
            foreach (string line in tesseract.StandardOutput.ReadToEnd().Split('\n'))
            {
                string[] f = line.Split('\t');
                if (f[0] == "4")
                {
                    texts.Add("");
                    boxes.Add(new Rectangle(int.Parse(f[6]) + r.X, int.Parse(f[7]) + r.Y, int.Parse(f[8]), int.Parse(f[9])));
                }
                else if (f[0] == "5")
                {
                    texts[texts.Count - 1] += f[11].Trim();
                }
            }
            tesseract.WaitForExit();
            *count = Math.Min(*count, texts.Count);
            for (int i = 0; i < *count; i++)
            {
                byte[] text = Encoding.Default.GetBytes(texts[i]);
                int length = Math.Min(text.Length, 15);
                Marshal.Copy(text, 0, (IntPtr)results[i].License, length);
                results[i].License[length] = 0;
                results[i].Location = boxes[i];
            }
            return tesseract.ExitCode;
        }
    }
}
