using System;
using System.Collections.Generic;
using System.Drawing;

namespace fenberel
{
    /// <summary>
    /// Reads the strokes of a POD signature as the driver's device stores them: one stroke after
    /// another, each a 16-bit little-endian count of points followed by that many points, each an
    /// x and a y as 16-bit little-endian integers.
    /// </summary>
    public class SignatureData
    {
        public List<Point[]> Lines = new List<Point[]>();

        public SignatureData(byte[] data)
        {
            int offset = 0;
            while (offset + 2 <= data.Length)
            {
                int count = BitConverter.ToInt16(data, offset);
                offset += 2;
                Point[] line = new Point[Math.Max(0, Math.Min(count, (data.Length - offset) / 4))];
                for (int i = 0; i < line.Length; i++, offset += 4)
                    line[i] = new Point(BitConverter.ToInt16(data, offset), BitConverter.ToInt16(data, offset + 2));
                Lines.Add(line);
            }
        }
    }
}
