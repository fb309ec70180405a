/*
 * Builds reusable one-way IValueConverter instances on GenericConverter. They turn null checks,
 * booleans, or the property metadata Data.Business.Context reports for b's resolved source and
 * property into Boolean, Visibility or EditMode. When b is null, the metadata converters treat the
 * property as visible and editable. One converter decodes a base64 string into a frozen
 * ImageSource.
 */
using DevExpress.Xpf.Editors;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace Sydevan.UI
{
    public static class OneWayConverters
    {
        /// <summary>
        /// Each call builds a new converter; it returns true only when the value is a T, so null
        /// gives false.
        /// </summary>
        public static IValueConverter TrueWhenTypeIs<T>()
        {
            return new GenericConverter<Boolean>((x) => x is T);
        }

        /// <summary>
        /// Coalescing to DBNull.Value makes both null and DBNull collapse the element.
        /// </summary>
        public static readonly IValueConverter VisibleWhenNotNull = new GenericConverter<Visibility>(x => ((x ?? DBNull.Value) is DBNull) ? Visibility.Collapsed : Visibility.Visible);
        public static readonly IValueConverter TrueWhenNotNull = new GenericConverter<Boolean>(x => ((x ?? DBNull.Value) as DBNull) == null);
        /// <summary>
        /// Null or non-Boolean values count as false and give Standalone; only true gives
        /// InplaceActive.
        /// </summary>
        public static readonly IValueConverter EditModeConverter = new GenericConverter<EditMode>(x => ((x as Boolean?).GetValueOrDefault() == false) ? EditMode.Standalone : EditMode.InplaceActive);
        public static readonly IValueConverter InplaceEditModeConverter = new GenericConverter<EditMode>(x => ((x as Boolean?).GetValueOrDefault() == false) ? EditMode.InplaceInactive : EditMode.InplaceActive);
        /// <summary>
        /// Null or non-Boolean values default to true and so convert to false; only an actual false
        /// converts to true.
        /// </summary>
        public static readonly IValueConverter NotConverter = new GenericConverter<Boolean>(x => (x as Boolean?).GetValueOrDefault(true) == false);
        /// <summary>
        /// The ternary applies to the whole || expression, so the element is visible when b is null
        /// or when IsVisible returns exactly true.
        /// </summary>
        public static readonly IValueConverter VisibleWhenBrowsableConverter = new GenericConverter<Visibility>((x, b) => b == null || Data.Business.Context.IsVisible(b.ResolvedSource(), b.ResolvedSourcePropertyName()) == true ? Visibility.Visible : Visibility.Collapsed);
        public static readonly IValueConverter TrueWhenReadOnlyConverter = new GenericConverter<Boolean>((x, b) =>
        {
            if (b != null && Data.Business.Context.IsReadOnly(b.ResolvedSource(), b.ResolvedSourcePropertyName()) == true)
            {
                return true;
            }
            return false;
        });
        /// <summary>
        /// Standalone when b is null or the property is not read-only; InplaceActive whenever
        /// IsReadOnly returns anything other than false.
        /// </summary>
        public static readonly IValueConverter InlineInactiveWhenReadOnlyConverter = new GenericConverter<EditMode>((x, b) => b == null || Data.Business.Context.IsReadOnly(b.ResolvedSource(), b.ResolvedSourcePropertyName()) == false ? EditMode.Standalone : EditMode.InplaceActive);
        public static readonly IValueConverter VisibleWhenEditableConverter = new GenericConverter<Visibility>((x, b) => b == null || Data.Business.Context.IsReadOnly(b.ResolvedSource(), b.ResolvedSourcePropertyName()) == false ? Visibility.Visible : Visibility.Collapsed);
        public static IValueConverter TrueWhenEditableConverter = new GenericConverter<Boolean>((x, b) => b == null || Data.Business.Context.IsReadOnly(b.ResolvedSource(), b.ResolvedSourcePropertyName()) == false ? true : false);
        /// <summary>
        /// Decodes the base64 string and loads it with System.Drawing, then re-encodes it as PNG in
        /// memory for BitmapImage. Null input gives null, and any failure also gives null,
        /// including a non-string value or bad base64.
        /// </summary>
        public static IValueConverter Base64EMFToImageSourceConverter = new GenericConverter<System.Windows.Media.ImageSource>((x, b) =>
        {
            try
            {
                if (x != null)
                {
                    var wmf = System.Drawing.Image.FromStream(new System.IO.MemoryStream(Convert.FromBase64String(x as String)));
                    var ms = new System.IO.MemoryStream();
                    wmf.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    var bitmapimage = new System.Windows.Media.Imaging.BitmapImage();
                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = ms;
                    // OnLoad makes EndInit read the whole stream, so the image stays usable after
                    // the stream is gone.
                    bitmapimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapimage.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreColorProfile;
                    bitmapimage.EndInit();
                    // Freezing makes the bitmap read-only and usable from threads other than the
                    // one that built it.
                    bitmapimage.Freeze();
                    return bitmapimage;
                }
                return null;
            }
            catch
            {
                return null;
            }
        });
    }
}
