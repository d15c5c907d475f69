/*
 * Picks opaque WPF colors that look different from colors already in use. GetNewColor(List) first
 * filters a fixed palette of named crayon colors, dropping each entry that IsColorClose finds near
 * any used color, and returns a random survivor. Once every entry is dropped, it draws up to
 * _tries random colors and keeps the first that is not close to any used color. IsColorClose is
 * the one distance test for both stages, and all state lives in static fields shared by every
 * call.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Collections.Generic;

namespace Dradetro.WPF.UI.Controls
{
    /// <summary>
    /// Holds only static members and no instance state, so every call shares the same generator and
    /// palette logic.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Created once and reused, so calls made close together keep advancing one sequence
        /// instead of each building a new generator.
        /// </summary>
        private static Random _randonGen = new Random();
        /// <summary>
        /// Number of random attempts GetNewColor(List) makes after the palette runs out; a higher
        /// value raises the chance of a distinct color but costs up to this many times
        /// colorList.Count distance checks.
        /// </summary>
        private static int _tries = 100;
        /// <summary>
        /// Gets a new random color.
        /// </summary>
        /// <returns></returns>
        public static Color GetNewColor()
        {
            // Alpha is fixed at 255, so the result is opaque; Next(255) returns 0 through 254, so
            // each channel falls in that range, drawn in R, G, B order.
            return Color.FromArgb(255, (byte)_randonGen.Next(255), (byte)_randonGen.Next(255), (byte)_randonGen.Next(255));
        }
        /// <summary>
        /// Gets a new false random color. Avaiblable Color used on this funcion are names distincts from another
        /// color not avaiblable to be used for this funcion. If a color was used here, its name will be discarted
        /// and not not be avaiblable to be used again.
        /// </summary>
        /// <see cref="http://www.crayola.com/crayons/crayon-color-chart/"/>
        /// <param name="colorList">Actual list containing all colors allready used.</param>
        /// <returns></returns>
        public static Color GetNewColor(List<Color> colorList)
        {
            // colorList must not be null, because the palette filter iterates it. It is only read,
            // never changed: the returned color is not added, so the caller must add it for later
            // calls to avoid it. With an empty list, all 133 palette entries stay available.
            List<Color> myMatrixColorList = isMatrixAvailable(colorList);
            // The guard matters: with no survivors, Next(0) returns 0, and indexing an empty list
            // would throw.
            if (myMatrixColorList.Count > 0)
            {
                // Next(Count) yields 0 through Count - 1, so every surviving entry has an equal
                // chance and the index is always valid.
                return myMatrixColorList[_randonGen.Next(myMatrixColorList.Count)];
            }
            // Reached only when every palette entry is close to some used color; each attempt
            // scans the whole used list.
            for (int i = 0; i < _tries; i++)
            {
                // Reset on each attempt so a match from an earlier draw does not reject this one.
                bool isColorClose = false;
                Color newColor = GetNewColor();
                foreach (Color myColor in colorList)
                {
                    if (IsColorClose(newColor, myColor))
                    {
                        isColorClose = true;
                        // One close match is enough to reject the candidate, so the remaining used
                        // colors are skipped.
                        break;
                    }
                }

                // A candidate returns only after it has been compared with every used color and
                // none was close.
                if (!isColorClose)
                    return newColor;
            }
            // After _tries failures, a random color is returned without any check, so the method
            // always returns a color, though it may be close to one already used.
            return GetNewColor();
        }

        /// <summary>
        /// Returns the palette entries that are not close to any color in previousColorsList, as a
        /// new list. For example, a previous color of (0,0,0) removes Black (distance 0), but not
        /// Outer Space (65,74,76): sqrt(19.5² + 43.66² + 8.36²) ≈ 48.5, which is not below 17.
        /// </summary>
        private static List<Color> isMatrixAvailable(List<Color> previousColorsList)
        {
            List<Color> crayola = getCrayolaColorList();
            // A separate copy is needed because removing from the list being iterated by the inner
            // foreach would throw InvalidOperationException; here the loop walks the original list
            // and removes from the copy.
            List<Color> avaiblecrayola = new List<Color>();
            foreach (Color myColor in crayola)
            {
                avaiblecrayola.Add(myColor);
            }

            // Costs previousColorsList.Count times 133 distance checks. A palette entry close to
            // several previous colors is removed on its first match; later Remove calls just
            // return false.
            foreach (Color previousColor in previousColorsList)
            {
                foreach (Color crayolaColor in crayola)
                {
                    if (IsColorClose(previousColor, crayolaColor))
                    {
                        // Remove deletes only the first entry equal to crayolaColor, comparing A,
                        // R, G and B.
                        avaiblecrayola.Remove(crayolaColor);
                    }
                }
            }
            return avaiblecrayola;
        }

        /// <summary>
        /// Check how close the colors are.
        /// </summary>
        /// <param name="color1"></param>
        /// <param name="color2"></param>
        /// <returns>true when the colors are close</returns>
        public static bool IsColorClose(Color color1, Color color2)
        {
            // Alpha is ignored, and the test is symmetric, since each difference is squared.
            double r1 = Convert.ToDouble(color1.R);
            double r2 = Convert.ToDouble(color2.R);
            double g1 = Convert.ToDouble(color1.G);
            double g2 = Convert.ToDouble(color2.G);
            double b1 = Convert.ToDouble(color1.B);
            double b2 = Convert.ToDouble(color2.B);
            // Weighted Euclidean distance with channel weights 0.3, 0.59 and 0.11, so green counts
            // most and blue least. A single-channel difference becomes close below about 56.7 in
            // red, 28.8 in green, or 154.5 in blue. For example, (255,0,0) vs (200,0,0) gives 55 ×
            // 0.3 = 16.5, which is close, while a green difference of 29 gives 17.11, which is
            // not.
            double colorDivergence = Math.Sqrt(Math.Pow((r2 - r1) * 0.3, 2) + Math.Pow((g2 - g1) * 0.59, 2) + Math.Pow((b2 - b1) * 0.11, 2));
            // The comparison is strict: a divergence of exactly 17 counts as distinct.
            return colorDivergence < 17;
        }
        /// <summary>
        /// Builds 12 opaque colors. The first six set mainValue in one or two channels, giving the
        /// primary and secondary hues; the other six pair mainValue with secundaryValue in two
        /// channels and leave the third at 0. The byte casts keep only the low 8 bits unless the
        /// build checks overflow, so 256 becomes 0.
        /// </summary>
        private static List<Color> getColorMatrix(int mainValue, int secundaryValue)
        {
            List<Color> colorList = new List<Color>();
            // With mainValue 255 and secundaryValue 128, this list runs (0,0,255), (0,255,0),
            // (255,0,0), (0,255,255), (255,255,0), (255,0,255), then (255,128,0), (128,255,0),
            // (0,255,128), (0,128,255), (255,128,128)… wait, no: the eleventh is (255,0,128) and
            // the twelfth is (128,0,255).
            colorList.Add(new Color { A = 255, R = 000, G = 000, B = (byte)mainValue });
            colorList.Add(new Color { A = 255, R = 000, G = (byte)mainValue, B = 000 });
            colorList.Add(new Color { A = 255, R = (byte)mainValue, G = 000, B = 000 });
            colorList.Add(new Color { A = 255, R = 000, G = (byte)mainValue, B = (byte)mainValue });
            colorList.Add(new Color { A = 255, R = (byte)mainValue, G = (byte)mainValue, B = 000 });
            colorList.Add(new Color { A = 255, R = (byte)mainValue, G = 000, B = (byte)mainValue });
            colorList.Add(new Color { A = 255, R = (byte)mainValue, G = (byte)secundaryValue, B = 000 });
            colorList.Add(new Color { A = 255, R = (byte)secundaryValue, G = (byte)mainValue, B = 000 });
            colorList.Add(new Color { A = 255, R = 000, G = (byte)mainValue, B = (byte)secundaryValue });
            colorList.Add(new Color { A = 255, R = 000, G = (byte)secundaryValue, B = (byte)mainValue });
            colorList.Add(new Color { A = 255, R = (byte)mainValue, G = 000, B = (byte)secundaryValue });
            colorList.Add(new Color { A = 255, R = (byte)secundaryValue, G = 000, B = (byte)mainValue });
            return colorList;
        }
        /// <summary>
        /// Returns a new list of 133 opaque named crayon colors on each call, so callers can remove
        /// entries without affecting later calls. The list is ordered by the name in each trailing
        /// comment, but the order does not affect results, because entries are picked at random.
        /// </summary>
        private static List<Color> getCrayolaColorList()
        {
            List<Color> colorList = new List<Color>();
            colorList.Add(new Color { A = 255, R = 239, G = 222, B = 205 }); //Almond
            colorList.Add(new Color { A = 255, R = 205, G = 149, B = 117 }); //Antique Brass
            colorList.Add(new Color { A = 255, R = 253, G = 217, B = 181 }); //Apricot
            colorList.Add(new Color { A = 255, R = 120, G = 219, B = 226 }); //Aquamarine
            colorList.Add(new Color { A = 255, R = 135, G = 169, B = 107 }); //Asparagus
            colorList.Add(new Color { A = 255, R = 255, G = 164, B = 116 }); //Atomic Tangerine
            colorList.Add(new Color { A = 255, R = 250, G = 231, B = 181 }); //Banana Mania
            colorList.Add(new Color { A = 255, R = 159, G = 129, B = 112 }); //Beaver
            colorList.Add(new Color { A = 255, R = 253, G = 124, B = 110 }); //Bittersweet
            // Black and White are included, so a used pure black or white removes them from the
            // candidates like any other entry.
            colorList.Add(new Color { A = 255, R = 0, G = 0, B = 0 }); //Black
            colorList.Add(new Color { A = 255, R = 172, G = 229, B = 238 }); //Blizzard Blue
            colorList.Add(new Color { A = 255, R = 31, G = 117, B = 254 }); //Blue
            colorList.Add(new Color { A = 255, R = 162, G = 162, B = 208 }); //Blue Bell
            colorList.Add(new Color { A = 255, R = 102, G = 153, B = 204 }); //Blue Gray
            colorList.Add(new Color { A = 255, R = 13, G = 152, B = 186 }); //Blue Green
            colorList.Add(new Color { A = 255, R = 115, G = 102, B = 189 }); //Blue Violet
            colorList.Add(new Color { A = 255, R = 222, G = 93, B = 131 }); //Blush
            colorList.Add(new Color { A = 255, R = 203, G = 65, B = 84 }); //Brick Red
            colorList.Add(new Color { A = 255, R = 180, G = 103, B = 77 }); //Brown
            colorList.Add(new Color { A = 255, R = 255, G = 127, B = 73 }); //Burnt Orange
            colorList.Add(new Color { A = 255, R = 234, G = 126, B = 93 }); //Burnt Sienna
            colorList.Add(new Color { A = 255, R = 176, G = 183, B = 198 }); //Cadet Blue
            colorList.Add(new Color { A = 255, R = 255, G = 255, B = 153 }); //Canary
            colorList.Add(new Color { A = 255, R = 28, G = 211, B = 162 }); //Caribbean Green
            colorList.Add(new Color { A = 255, R = 255, G = 170, B = 204 }); //Carnation Pink
            colorList.Add(new Color { A = 255, R = 221, G = 68, B = 146 }); //Cerise
            colorList.Add(new Color { A = 255, R = 29, G = 172, B = 214 }); //Cerulean
            colorList.Add(new Color { A = 255, R = 188, G = 93, B = 88 }); //Chestnut
            colorList.Add(new Color { A = 255, R = 221, G = 148, B = 117 }); //Copper
            colorList.Add(new Color { A = 255, R = 154, G = 206, B = 235 }); //Cornflower
            colorList.Add(new Color { A = 255, R = 255, G = 188, B = 217 }); //Cotton Candy
            colorList.Add(new Color { A = 255, R = 253, G = 219, B = 109 }); //Dandelion
            colorList.Add(new Color { A = 255, R = 43, G = 108, B = 196 }); //Denim
            colorList.Add(new Color { A = 255, R = 239, G = 205, B = 184 }); //Desert Sand
            colorList.Add(new Color { A = 255, R = 110, G = 81, B = 96 }); //Eggplant
            colorList.Add(new Color { A = 255, R = 206, G = 255, B = 29 }); //Electric Lime
            colorList.Add(new Color { A = 255, R = 113, G = 188, B = 120 }); //Fern
            colorList.Add(new Color { A = 255, R = 109, G = 174, B = 129 }); //Forest Green
            colorList.Add(new Color { A = 255, R = 195, G = 100, B = 197 }); //Fuchsia
            colorList.Add(new Color { A = 255, R = 204, G = 102, B = 102 }); //Fuzzy Wuzzy
            colorList.Add(new Color { A = 255, R = 231, G = 198, B = 151 }); //Gold
            colorList.Add(new Color { A = 255, R = 252, G = 217, B = 117 }); //Goldenrod
            colorList.Add(new Color { A = 255, R = 168, G = 228, B = 160 }); //Granny Smith Apple
            colorList.Add(new Color { A = 255, R = 149, G = 145, B = 140 }); //Gray
            colorList.Add(new Color { A = 255, R = 28, G = 172, B = 120 }); //Green
            colorList.Add(new Color { A = 255, R = 17, G = 100, B = 180 }); //Green Blue
            colorList.Add(new Color { A = 255, R = 240, G = 232, B = 145 }); //Green Yellow
            colorList.Add(new Color { A = 255, R = 255, G = 29, B = 206 }); //Hot Magenta
            colorList.Add(new Color { A = 255, R = 178, G = 236, B = 93 }); //Inchworm
            colorList.Add(new Color { A = 255, R = 93, G = 118, B = 203 }); //Indigo
            colorList.Add(new Color { A = 255, R = 202, G = 55, B = 103 }); //Jazzberry Jam
            colorList.Add(new Color { A = 255, R = 59, G = 176, B = 143 }); //Jungle Green
            colorList.Add(new Color { A = 255, R = 254, G = 254, B = 34 }); //Laser Lemon
            colorList.Add(new Color { A = 255, R = 252, G = 180, B = 213 }); //Lavender (Pink)
            colorList.Add(new Color { A = 255, R = 255, G = 244, B = 79 }); //Lemon Yellow
            colorList.Add(new Color { A = 255, R = 255, G = 189, B = 136 }); //Macaroni and Cheese
            colorList.Add(new Color { A = 255, R = 246, G = 100, B = 175 }); //Magenta
            colorList.Add(new Color { A = 255, R = 170, G = 240, B = 209 }); //Magic Mint
            colorList.Add(new Color { A = 255, R = 205, G = 74, B = 76 }); //Mahogany
            colorList.Add(new Color { A = 255, R = 237, G = 209, B = 156 }); //Maize
            colorList.Add(new Color { A = 255, R = 151, G = 154, B = 170 }); //Manatee
            colorList.Add(new Color { A = 255, R = 255, G = 130, B = 67 }); //Mango Tango
            colorList.Add(new Color { A = 255, R = 200, G = 56, B = 90 }); //Maroon
            colorList.Add(new Color { A = 255, R = 239, G = 152, B = 170 }); //Mauvelous
            colorList.Add(new Color { A = 255, R = 253, G = 188, B = 180 }); //Melon
            colorList.Add(new Color { A = 255, R = 26, G = 72, B = 118 }); //Midnight Blue
            colorList.Add(new Color { A = 255, R = 48, G = 186, B = 143 }); //Mountain Meadow
            colorList.Add(new Color { A = 255, R = 197, G = 75, B = 140 }); //Mulberry
            colorList.Add(new Color { A = 255, R = 25, G = 116, B = 210 }); //Navy Blue
            colorList.Add(new Color { A = 255, R = 255, G = 163, B = 67 }); //Neon Carrot
            colorList.Add(new Color { A = 255, R = 186, G = 184, B = 108 }); //Olive Green
            colorList.Add(new Color { A = 255, R = 255, G = 117, B = 56 }); //Orange
            colorList.Add(new Color { A = 255, R = 255, G = 43, B = 43 }); //Orange Red
            colorList.Add(new Color { A = 255, R = 248, G = 213, B = 104 }); //Orange Yellow
            colorList.Add(new Color { A = 255, R = 230, G = 168, B = 215 }); //Orchid
            colorList.Add(new Color { A = 255, R = 65, G = 74, B = 76 }); //Outer Space
            colorList.Add(new Color { A = 255, R = 255, G = 110, B = 74 }); //Outrageous Orange
            colorList.Add(new Color { A = 255, R = 28, G = 169, B = 201 }); //Pacific Blue
            colorList.Add(new Color { A = 255, R = 255, G = 207, B = 171 }); //Peach
            colorList.Add(new Color { A = 255, R = 197, G = 208, B = 230 }); //Periwinkle
            colorList.Add(new Color { A = 255, R = 253, G = 221, B = 230 }); //Piggy Pink
            colorList.Add(new Color { A = 255, R = 21, G = 128, B = 120 }); //Pine Green
            colorList.Add(new Color { A = 255, R = 252, G = 116, B = 253 }); //Pink Flamingo
            colorList.Add(new Color { A = 255, R = 247, G = 143, B = 167 }); //Pink Sherbert
            colorList.Add(new Color { A = 255, R = 142, G = 69, B = 133 }); //Plum
            colorList.Add(new Color { A = 255, R = 116, G = 66, B = 200 }); //Purple Heart
            colorList.Add(new Color { A = 255, R = 157, G = 129, B = 186 }); //Purple Mountain's Majesty
            colorList.Add(new Color { A = 255, R = 254, G = 78, B = 218 }); //Purple Pizzazz
            colorList.Add(new Color { A = 255, R = 255, G = 73, B = 108 }); //Radical Red
            colorList.Add(new Color { A = 255, R = 214, G = 138, B = 89 }); //Raw Sienna
            colorList.Add(new Color { A = 255, R = 113, G = 75, B = 35 }); //Raw Umber
            colorList.Add(new Color { A = 255, R = 255, G = 72, B = 208 }); //Razzle Dazzle Rose
            colorList.Add(new Color { A = 255, R = 227, G = 37, B = 107 }); //Razzmatazz
            colorList.Add(new Color { A = 255, R = 238, G = 32, B = 77 }); //Red
            colorList.Add(new Color { A = 255, R = 255, G = 83, B = 73 }); //Red Orange
            colorList.Add(new Color { A = 255, R = 192, G = 68, B = 143 }); //Red Violet
            colorList.Add(new Color { A = 255, R = 31, G = 206, B = 203 }); //Robin's Egg Blue
            colorList.Add(new Color { A = 255, R = 120, G = 81, B = 169 }); //Royal Purple
            colorList.Add(new Color { A = 255, R = 255, G = 155, B = 170 }); //Salmon
            colorList.Add(new Color { A = 255, R = 252, G = 40, B = 71 }); //Scarlet
            colorList.Add(new Color { A = 255, R = 118, G = 255, B = 122 }); //Screamin' Green
            colorList.Add(new Color { A = 255, R = 159, G = 226, B = 191 }); //Sea Green
            colorList.Add(new Color { A = 255, R = 165, G = 105, B = 79 }); //Sepia
            colorList.Add(new Color { A = 255, R = 138, G = 121, B = 93 }); //Shadow
            colorList.Add(new Color { A = 255, R = 69, G = 206, B = 162 }); //Shamrock
            colorList.Add(new Color { A = 255, R = 251, G = 126, B = 253 }); //Shocking Pink
            colorList.Add(new Color { A = 255, R = 205, G = 197, B = 194 }); //Silver
            colorList.Add(new Color { A = 255, R = 128, G = 218, B = 235 }); //Sky Blue
            colorList.Add(new Color { A = 255, R = 236, G = 234, B = 190 }); //Spring Green
            colorList.Add(new Color { A = 255, R = 255, G = 207, B = 72 }); //Sunglow
            colorList.Add(new Color { A = 255, R = 253, G = 94, B = 83 }); //Sunset Orange
            colorList.Add(new Color { A = 255, R = 250, G = 167, B = 108 }); //Tan
            colorList.Add(new Color { A = 255, R = 24, G = 167, B = 181 }); //Teal Blue
            colorList.Add(new Color { A = 255, R = 235, G = 199, B = 223 }); //Thistle
            colorList.Add(new Color { A = 255, R = 252, G = 137, B = 172 }); //Tickle Me Pink
            colorList.Add(new Color { A = 255, R = 219, G = 215, B = 210 }); //Timberwolf
            colorList.Add(new Color { A = 255, R = 23, G = 128, B = 109 }); //Tropical Rain Forest
            colorList.Add(new Color { A = 255, R = 222, G = 170, B = 136 }); //Tumbleweed
            colorList.Add(new Color { A = 255, R = 119, G = 221, B = 231 }); //Turquoise Blue
            colorList.Add(new Color { A = 255, R = 255, G = 255, B = 102 }); //Unmellow Yellow
            colorList.Add(new Color { A = 255, R = 146, G = 110, B = 174 }); //Violet (Purple)
            colorList.Add(new Color { A = 255, R = 50, G = 74, B = 178 }); //Violet Blue
            colorList.Add(new Color { A = 255, R = 247, G = 83, B = 148 }); //Violet Red
            colorList.Add(new Color { A = 255, R = 255, G = 160, B = 137 }); //Vivid Tangerine
            colorList.Add(new Color { A = 255, R = 143, G = 80, B = 157 }); //Vivid Violet
            colorList.Add(new Color { A = 255, R = 255, G = 255, B = 255 }); //White
            colorList.Add(new Color { A = 255, R = 162, G = 173, B = 208 }); //Wild Blue Yonder
            colorList.Add(new Color { A = 255, R = 255, G = 67, B = 164 }); //Wild Strawberry
            colorList.Add(new Color { A = 255, R = 252, G = 108, B = 133 }); //Wild Watermelon
            colorList.Add(new Color { A = 255, R = 205, G = 164, B = 222 }); //Wisteria
            colorList.Add(new Color { A = 255, R = 252, G = 232, B = 131 }); //Yellow
            colorList.Add(new Color { A = 255, R = 197, G = 227, B = 132 }); //Yellow Green
            colorList.Add(new Color { A = 255, R = 255, G = 174, B = 66 }); //Yellow Orange

            // The whole list is rebuilt on every GetNewColor(List) call; none of it is cached
            // between calls.
            return colorList;
        }
    }
}
