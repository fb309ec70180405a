/*
 * Wraps one edge bander file on disk and reads it lazily. The EdgeBander property loads the file
 * from Path on first access and caches it. ImageBase64, and Name through Path, are derived from
 * that cached object or from Path. Save writes the cached object back to Path only if it was ever
 * loaded. Equality and hashing are keyed on Path, so two wrappers of the same file compare equal.
 */
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
namespace UI.WindowControls
{
    public class EdgeBanderInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Fallback image data copied into the loaded settings whenever their own ImageBase64 is
        /// null or empty.
        /// </summary>
        private const string edgeBandImageBase64 = "iVBORw0KGgoAAAANSUhEUgAAAIAAAACACAYAAADDPmHLAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAkSSURBVHhe7d0FrCTHFYXhDTMzg8LMTAqDAgozMycKs8JMCjMzMyeKw4wKMzMznk+7I7VG/bzjfdQzc37ply2vPZ7XXV11761b/faUUkoppZRSSimllFJKKaWUUkoppZRSSimllFJKKaWUUkoppZRSSimlTJijxxPt/duyThw2nj8+Ob4m3jQeLZY1wBN/j/jGeP948/iK+Lp4hWhwlBXkCPGK8U3xufFi8RjRPz9ZvGP8UHxqPEMsK4Qb/Kz4qXij6MYfOg45XDx1fGL8TLxNFCOUJcUNPnK8dfxW9GSfJO4PA+GS8b3x7fEi8UixLAlu/LHiZeKb47uj6f6Q4jNuFw+Kj4mnjwZUmTCm7AvGh8a3RdP44eNmOG18QnxnvFMUH2z2M8sW44acNd49vjw+PJ4uzq/zB8qh4oXis/d5kyheOEwsu8wJojzejXlcNPUfJW4HZphrxadFs8LV43Fi2QUEa/L258Wnx2tHOb6ndTvx1J8yGnTPiI+Nlh3fp+wQZ4nPjHJ6Ub7pfqcLOEeMZ463ja+KD4ktK28zptu7xQ/Gh0WR+W6naJabs0eB58eiAWlwlC3E033xKBJ/bTxvnFJKZtkxEM8T7S2oIVw0bvdytPKI4q23ijifi7eIU9+0EQvcIH4iChR9/63KRtYGF0x0f+P4gSjCP2NcJsQDloW3xhtGVchuNO0HU+bx4mWj6F6Qd/m4rBfObHDhaPPJXoSfxcAuI8ixlWwVcd4Q7xyVY1cBm0/SVINa8HqJ2P6DfXhKVPHuFV8cHxSlV6vIyaNyspjmPvF8cW3LyrPpXkPG8+Mj4qXjdlXxpoL4RtoonX1SvEs8VVyrjEE1zTr/omhtvEY8YVynaPmo0f7CvaOK4nXjWvQfnDSqpeu+0YVziriu06ABf+yo/0A5+znxbHElHwStV7eMmjPkx258K2Z7MSMeM9po8mA8Oq7MUmg0nztqzPDDnSuWjbEMPDh+NV4nSoGXMj7wxCveSOs+EgU9TX0Wxz6HJUGAfIHo2i3F0uBLSnc0X6qLW++leSu5rm0zlsirxRdErezniJNuSxPQXCk6cCGnv2pc9bRuuzH9KyMLmB8f9SGcKU7ugTIyfcHvRQctThPL1iEWED+ZDeyI2nCaVBOKPP7v8d9R/72KXqf+rUPRzObY++Lf4o/3/bPJYPfLAPhf/G/8fbSTd4docJQDQ5+BotlL4g+iB8w1pprKZBgOgJn/ib+MDliIDWQGZTGs/Woleg6/HeevLSc/AGb+K/4mvixqpy4Hj/Ver+F34l/j2DXl0gyAoX+JGih7ymYcW8VfjmPXbt5JDQB73p+Pf45jX3aopeGL8ZrRnv86H7Aw1XsY5PhSZw/I2DUbKsb6Y/TQTQrVKvvcX4q+4NiXH/qnqKXaNrCO33XLGBR6VEvvF78b3dix6zTUdf1svH2cZKeUm6hQIXj5SlxkWfhhVEPQSbsOhaNZgHezaH/kn3HsugyV+nmwHFR1DmLy+wNu5OWihk6je5i+jOnPdf7eN54zTv4HPEDs+ul/EBD/No5di6Gui+Ka63ipuHSx0/GjfjjVwT/EsR9yqDXw/VHr1KSCnE0iBRbgaf5wQ8d+9nktka+PdgWXupYiyNP2pP3roDj2w877q+h8v5bqZe6UMZPpcXxUNMNJicd+3nk/GZ2DMN2vTJDsKfAD2dn6fhz7wYea/n4UzR5OBi3bAUylWps4H42Ct0WCvJ9EQaH3EKxs4Ux501Nhq3iRbOEfURnU+3sET1OPD7S4Wa8dZbPsSXvHfq6hlj49khpG16ZG4on2Dh5r/v6CRHqCvhmvF6c6G8jNHQQRtS/yxBscn45K5WvbImeN1y8ozXHhxi7UvNInffW6a3d7RjAY1THk5kreY993XrOa/khdwceNJThIqX7w9egCjV24of4dbeX2yVUidxrBmaNeshxb4Is88WY68Y9ZwnsOyhyeZq9xVRZVP9jf+imq/kJ8QNRSvRPvC/AdBXjO+mnQ+F0c+25DDQ57+NK6K8dlPe+4YwiErPVe4frzOHZRqdL48ajrWNpoF207X+BkgKlYqlzarVskwFPweUe0zO3GTLW0KCuL+r2vT6A4tlFiSjX9qjHYZfRyBmnj9eNWX2yp2QOjHH2REvdscN4z6vJd502vTSE6Vh5WB/9pnF9rVcwUWlQdVdueEl14y4hTN5u98HYsdTbpcFqkmun7WecfGS1nbYzdAqy7omWdxgor82mjrEBQZdYQmNmH8M7Ar0Xl1wM5cSy6l5556eQv4vD/t5ECU02b6gAyg6nXLJYON8Wy4Ij1cP31xJn2Z3jqDRgbL/JsO5MOp2hdXwQNrQI8gdsiNQrqhxDg+f92ut9mRNE2SWZxgb8qoc5jRnDTZQk/i04pid43OpDq31WqVnlcJMCjfQtvKRW4rltPw67iYl8lztZl8YFAUD1hPs0yFQvEZk/1S6O0UXzhzxSjdN96Bd2i+bzo3udo6uiN3wXcOOu+CqKb9o1ox008IIW0nTx/YzylXvEqW7AsqMR57ZyAcZHik1lBte9d0XS/E3WHsgHSshdGN0bK5VStp9qmkfVYu5nfEjL2YiY1e1O92WAsvRxTv6Ml5K5xcv1464S0yjr+ljibrhWLbhVhG9WfGxyqhHYd9R3O1wXMID5j/kbP66n3OVJNu3WN7HcJ67ruWe/fs18wvEmm/vlfDCGgkxlov/pw9B4ieflwn90J5uHnzGuG8F5iA2htX+i023jilHe9SUyQNt96bj9Azr/Ra+V0I3mHrxNK/nuVuVlfwSvj8LNmOtr26mijR4Gp7CLyak/vr+NYaiZl83qVg5uaRfviA23rXur8nuiotc2Z4WcZTEq96vZj2UTZBUTzDkcOb9RMZWCDY5FyqwGif0DU7+0bmjOHpV1xhFPNfk3M2jZnTBG/9s06Przx1DyiRn9I12YDQRxgXfcr4nyWXUfnGabaabTWeOWMNd6NEvVL+eTwnuTN4oZvxeeUbcRabACYrt14h0fW4qWKZS8njjIA9Xzrc8uua4ZpuhstpZRSSimllFJKKaWUUkoppZRSSimllFJKKaWUUkoppZRSSimllFJKWVP27Pk/lL31rA8TxtIAAAAASUVORK5CYII=";
        public string Path { get; set; }
        public string ImagePath
        {
            get
            {
                // Reading this triggers the lazy load in EdgeBander, the same as ImageBase64 does.
                return EdgeBander?.Settings.generalSettings.pathToImage;
            }
        }
        public string ImageBase64
        {
            get
            {
                // After a successful load this is never null or empty, because the EdgeBander
                // getter fills in the fallback image first.
                return EdgeBander?.Settings?.generalSettings?.ImageBase64;
            }
        }
        public string Name
        {
            get
            {
                // Name is the file name without folder or extension, so a Path of "C:\x\Band1.ebd"
                // gives "Band1".
                return global::System.IO.Path.GetFileNameWithoutExtension(Path);
            }
        }
        /// <summary>
        /// Lazily loads the settings from Path on first access and reuses the cached object after
        /// that. On every access, an empty ImageBase64 is replaced with the fallback image, so
        /// changes to the image field are applied to the cached instance.
        /// </summary>
        public EdgeBander EdgeBander
        {
            get
            {
                if (_EdgeBander == null)
                {
                    _EdgeBander = EdgeBander.Read(Path);
                }
                if (string.IsNullOrEmpty(_EdgeBander.Settings.generalSettings.ImageBase64))
                {
                    _EdgeBander.Settings.generalSettings.ImageBase64 = edgeBandImageBase64;
                }
                return _EdgeBander;
            }
        }
        /// <summary>
        /// Stays null until the EdgeBander getter runs, and Save uses that to tell whether the file
        /// was ever loaded.
        /// </summary>
        private EdgeBander _EdgeBander { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Returns false without writing when the file was never loaded, so an untouched file is
        /// not rewritten. Otherwise it writes the cached object to Path and returns true.
        /// </summary>
        public bool Save()
        {
            if (_EdgeBander == null)
            {
                return false;
            }
            _EdgeBander?.Save(Path);
            return true;
        }

        /// <summary>
        /// Two wrappers are equal when their Path strings match exactly. If this Path is null it is
        /// compared as an empty string. If the other Path is null, the conditional yields null and
        /// GetValueOrDefault turns that into false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is EdgeBanderInfo)
            {
                var other = obj as EdgeBanderInfo;
                return (obj is EdgeBanderInfo ? other.Path?.Equals(Path ?? string.Empty) : null).GetValueOrDefault();
            }
            return false;
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }
    }
}
