/*
 * Lazily created singleton that holds MAX_COLORS generated colors keyed 0 to 99. The constructor
 * fills the table once, from random RGB colors passed through GetRandomShade with bounds 209 and
 * saturation 0.43, brightness 0.45. Callers read one color by index, or the whole set in key order
 * for charts. The stored System.Drawing colors are returned as Xamarin.Forms colors through
 * implicit conversion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Bradelin.Mobile.Core.Extensions;

namespace Bradelin.Mobile.Core.Services.Media
{
    public class ColorService
    {
        public const int MAX_COLORS = 100;

        private static readonly object SyncRoot = new object();
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>(MAX_COLORS);
        private static volatile ColorService _instance;

        private ColorService()
        {
            var rand = new Random();
            
            for (var i = 0; i < MAX_COLORS; i++)
            {
                var randColor = Color.FromArgb(rand.Next(0, 256), rand.Next(0, 256), rand.Next(0, 256));

                _colors.Add(i, randColor.GetRandomShade(209, 209, 0.43, 0.45));
            }
        }

        public static ColorService Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The volatile field and the second null check inside the lock mean that two
                    // threads passing the first check together still build only one instance.
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new ColorService();
                        }
                    }
                }

                return _instance;
            }
        }

        public Xamarin.Forms.Color GetColorFromIndex(int index)
        {
            // Indexes above 99 return Color.Default instead of throwing a KeyNotFoundException.
            if (index > _colors.Count - 1)
                return Xamarin.Forms.Color.Default;

            return _colors[index];
        }

        public IList<Xamarin.Forms.Color> GetChartColorCollection()
        {
            var colors = new List<Xamarin.Forms.Color>();

            if (_colors.Count == 0)
                colors.Add(Color.White);
            else
            {
                for (var i = 0; i < MAX_COLORS; i++)
                    colors.Add(_colors[i]);
            }

            return colors;
        }
    }
}
