using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>Colour arithmetic and gradient fills on a canvas.</summary>
	[TUnitName("Elrevia.Vcl.GraphUtil")]
	public sealed class GraphUtil
	{
		// Hue, luminance and saturation run from 0 to HLSMax, as the system's colour dialog has them.
		private const int HLSMax = 240;
		private const int RGBMax = 255;
		// The hue given to greys, whose hue is undefined.
		private const int UndefinedHue = HLSMax * 2 / 3;

		static GraphUtil()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Graphics).TypeHandle);
			Initialize();
		}

		/// <summary>The colour with its luminance raised by Luminance (0..240 scale), capped at white.</summary>
		public static TColor GetHighLightColor(TColor Color, int Luminance)
		{
			int H, L, S;
			ColorRGBToHLS(Graphics.ColorToRGB(Color), out H, out L, out S);
			L = global::System.Math.Min(HLSMax, L + Luminance);
			TColor Result = (TColor) ColorHLSToRGB(H, L, S);
			return Result;
		}

		/// <summary>The colour with its luminance moved by Luminance (negative darkens), kept at or above black.</summary>
		public static TColor GetShadowColor(TColor Color, int Luminance)
		{
			int H, L, S;
			ColorRGBToHLS(Graphics.ColorToRGB(Color), out H, out L, out S);
			L = global::System.Math.Max(0, global::System.Math.Min(HLSMax, L + Luminance));
			TColor Result = (TColor) ColorHLSToRGB(H, L, S);
			return Result;
		}

		/// <summary>
		/// Fills ARect with a linear gradient from AStartColor to AEndColor: left to right for
		/// gdHorizontal, top to bottom for gdVertical. The canvas brush is left as it was.
		/// </summary>
		public static void GradientFillCanvas(TCanvas ACanvas, TColor AStartColor, TColor AEndColor, TRect ARect, TGradientDirection Direction)
		{
			int Start = Graphics.ColorToRGB(AStartColor);
			int Stop = Graphics.ColorToRGB(AEndColor);
			int Steps = Direction == TGradientDirection.gdHorizontal ? ARect.Right - ARect.Left : ARect.Bottom - ARect.Top;
			if (Steps <= 0 || ARect.Right <= ARect.Left || ARect.Bottom <= ARect.Top)
			{
				return;
			}
			TColor SavedColor = ACanvas.Brush.Color;
			TBrushStyle SavedStyle = ACanvas.Brush.Style;
			try
			{
				ACanvas.Brush.Style = TBrushStyle.bsSolid;
				for (int I = 0; I < Steps; I++)
				{
					// The first line has the start colour and the last the end colour.
					int Divisor = Steps > 1 ? Steps - 1 : 1;
					int R = Blend(Start & 0xFF, Stop & 0xFF, I, Divisor);
					int G = Blend((Start >> 8) & 0xFF, (Stop >> 8) & 0xFF, I, Divisor);
					int B = Blend((Start >> 16) & 0xFF, (Stop >> 16) & 0xFF, I, Divisor);
					ACanvas.Brush.Color = (TColor) (R | (G << 8) | (B << 16));
					if (Direction == TGradientDirection.gdHorizontal)
					{
						ACanvas.FillRect(new TRect(ARect.Left + I, ARect.Top, ARect.Left + I + 1, ARect.Bottom));
					}
					else
					{
						ACanvas.FillRect(new TRect(ARect.Left, ARect.Top + I, ARect.Right, ARect.Top + I + 1));
					}
				}
			}
			finally
			{
				ACanvas.Brush.Color = SavedColor;
				ACanvas.Brush.Style = SavedStyle;
			}
		}

		private static int Blend(int AFrom, int ATo, int AStep, int ASteps)
		{
			int Result = AFrom + ((ATo - AFrom) * AStep + (ATo >= AFrom ? ASteps / 2 : -(ASteps / 2))) / ASteps;
			return Result;
		}

		/// <summary>An RGB value (0x00BBGGRR) as hue, luminance and saturation on the 0..240 scale.</summary>
		private static void ColorRGBToHLS(int ARGB, out int H, out int L, out int S)
		{
			int R = ARGB & 0xFF;
			int G = (ARGB >> 8) & 0xFF;
			int B = (ARGB >> 16) & 0xFF;
			int Max = global::System.Math.Max(R, global::System.Math.Max(G, B));
			int Min = global::System.Math.Min(R, global::System.Math.Min(G, B));
			L = ((Max + Min) * HLSMax + RGBMax) / (2 * RGBMax);
			if (Max == Min)
			{
				S = 0;
				H = UndefinedHue;
				return;
			}
			int Delta = Max - Min;
			if (L <= HLSMax / 2)
			{
				S = (Delta * HLSMax + (Max + Min) / 2) / (Max + Min);
			}
			else
			{
				S = (Delta * HLSMax + (2 * RGBMax - Max - Min) / 2) / (2 * RGBMax - Max - Min);
			}
			int RDelta = ((Max - R) * (HLSMax / 6) + Delta / 2) / Delta;
			int GDelta = ((Max - G) * (HLSMax / 6) + Delta / 2) / Delta;
			int BDelta = ((Max - B) * (HLSMax / 6) + Delta / 2) / Delta;
			if (R == Max)
			{
				H = BDelta - GDelta;
			}
			else if (G == Max)
			{
				H = HLSMax / 3 + RDelta - BDelta;
			}
			else
			{
				H = 2 * HLSMax / 3 + GDelta - RDelta;
			}
			if (H < 0)
			{
				H += HLSMax;
			}
			if (H > HLSMax)
			{
				H -= HLSMax;
			}
		}

		/// <summary>Hue, luminance and saturation on the 0..240 scale as an RGB value (0x00BBGGRR).</summary>
		private static int ColorHLSToRGB(int H, int L, int S)
		{
			int R, G, B;
			if (S == 0)
			{
				R = G = B = L * RGBMax / HLSMax;
			}
			else
			{
				int Magic2 = L <= HLSMax / 2 ? (L * (HLSMax + S) + HLSMax / 2) / HLSMax : L + S - (L * S + HLSMax / 2) / HLSMax;
				int Magic1 = 2 * L - Magic2;
				R = (HueToRGB(Magic1, Magic2, H + HLSMax / 3) * RGBMax + HLSMax / 2) / HLSMax;
				G = (HueToRGB(Magic1, Magic2, H) * RGBMax + HLSMax / 2) / HLSMax;
				B = (HueToRGB(Magic1, Magic2, H - HLSMax / 3) * RGBMax + HLSMax / 2) / HLSMax;
			}
			R = global::System.Math.Max(0, global::System.Math.Min(RGBMax, R));
			G = global::System.Math.Max(0, global::System.Math.Min(RGBMax, G));
			B = global::System.Math.Max(0, global::System.Math.Min(RGBMax, B));
			int Result = R | (G << 8) | (B << 16);
			return Result;
		}

		private static int HueToRGB(int N1, int N2, int Hue)
		{
			if (Hue < 0)
			{
				Hue += HLSMax;
			}
			if (Hue > HLSMax)
			{
				Hue -= HLSMax;
			}
			int Result;
			if (Hue < HLSMax / 6)
			{
				Result = N1 + ((N2 - N1) * Hue + HLSMax / 12) / (HLSMax / 6);
			}
			else if (Hue < HLSMax / 2)
			{
				Result = N2;
			}
			else if (Hue < HLSMax * 2 / 3)
			{
				Result = N1 + ((N2 - N1) * (HLSMax * 2 / 3 - Hue) + HLSMax / 12) / (HLSMax / 6);
			}
			else
			{
				Result = N1;
			}
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
