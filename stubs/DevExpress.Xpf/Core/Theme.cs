// Stand-in for the DevExpress WPF themes (Theme, ThemePalette, ThemeManager, ApplicationThemeHelper), which no
// registry serves: a register of named themes; a palette-based theme is registered under "<palette><base>".
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public class Theme
    {
        static readonly List<Theme> themes = new List<Theme>();

        /// <summary>
        /// Only VS2019Light is registered at start in this stub, so Themes holds it plus whatever
        /// RegisterTheme adds, unlike DevExpress, whose list holds its built-in themes.
        /// </summary>
        public static readonly Theme VS2019Light = Register(new Theme("VS2019Light"));

        public Theme(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static IEnumerable<Theme> Themes => themes;

        public static Theme CreateTheme(ThemePalette palette, Theme baseTheme)
        {
            return new Theme(palette.Name + baseTheme.Name);
        }

        public static void RegisterTheme(Theme theme)
        {
            Register(theme);
        }

        static Theme Register(Theme theme)
        {
            if (!themes.Exists(x => x.Name == theme.Name))
                themes.Add(theme);
            return theme;
        }
    }

    public class ThemePalette
    {
        public ThemePalette(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Dictionary<string, Color> Colors { get; } = new Dictionary<string, Color>();

        public void SetColor(string name, Color color)
        {
            Colors[name] = color;
        }
    }

    public static class ThemeManager
    {
        public static Task PreloadThemeResourceAsync(string themeName, CancellationToken cancellationToken = default, bool runInBackground = false)
        {
            return Task.CompletedTask;
        }
    }

    public static class ApplicationThemeHelper
    {
        public static string ApplicationThemeName { get; set; }
    }
}
