using Sydevan.Data.Dynamic;
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;
using DevExpress.Xpf.Editors;

namespace Sydevan.UI
{
    public class PropertyValueConverter : IValueConverter
    {
        // Summary:
        //     Converts a value.
        //
        // Parameters:
        //   value:
        //     Data binding source object value.
        //
        //   targetType:
        //     Data binding target type.
        //
        //   parameter:
        //     Additional parameter.
        //
        //   culture:
        //     Current culture of the View.
        //
        // Returns:
        //     Target property value.
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Used in both directions: the parameter, when it is a Type, overrides the binding
            // target type.
            try
            {
                var t = (parameter as Type ?? targetType);
                value = DataTypes.Parse(DataTypes.ToNullable(t), value);
                // A value that parses to null is replaced by the default of the target type, so
                // bound value-type properties do not receive null.
                return value ?? DataTypes.GetDefaultValue(t);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        //
        // Summary:
        //     Converts a value back from the binding target to the binding source.
        //
        // Parameters:
        //   value:
        //     Data binding target value.
        //
        //   targetType:
        //     Data binding source type.
        //
        //   parameter:
        //     Additional parameter.
        //
        //   culture:
        //     Current culture of the View.
        //
        // Returns:
        //     Source object value.
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var t = (parameter as Type ?? targetType);
                value = DataTypes.Parse(DataTypes.ToNullable(t), value);
                return value ?? DataTypes.GetDefaultValue(t);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
    }
}
