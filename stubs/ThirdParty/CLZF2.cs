// Stand-in for the CLZF2 LZF codec (own code written from the LZF format, not the plug-in's source): decompresses raw LZF streams (the game only reads them).
// A control byte below 32 is followed by that many plus one literal bytes; otherwise its top 3 bits are the match
// length - 2 (7 = one more length byte follows), its low 5 bits and the next byte the back offset - 1.
using System;
using System.Collections.Generic;

public static class CLZF2
{

	static void Literals(List<byte> o, byte[] src, int from, int to)
	{
		while (from < to)
		{
			int c = Math.Min(32, to - from);
			o.Add((byte)(c - 1));
			for (int k = 0; k < c; k++) o.Add(src[from + k]);
			from += c;
		}
	}

	public static byte[] Decompress(byte[] input)
	{
		var o = new List<byte>(input.Length * 3);
		int i = 0;
		while (i < input.Length)
		{
			int c = input[i++];
			if (c < 32)
			{
				if (i + c + 1 > input.Length) throw new FormatException("LZF: literal run past the end");
				for (int k = 0; k <= c; k++) o.Add(input[i++]);
				continue;
			}
			int len = c >> 5;
			if (len == 7) len += input[i++];
			int r = o.Count - ((c & 0x1f) << 8) - input[i++] - 1;
			if (r < 0) throw new FormatException("LZF: back reference before the start");
			for (int k = 0; k < len + 2; k++) o.Add(o[r + k]);
		}
		return o.ToArray();
	}
}
