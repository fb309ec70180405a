/*
 * Dynamic object where every member read succeeds, returning DataTypes' default for the binder's
 * expected type; Default is the shared instance.
 */
using System.Dynamic;

namespace Sydevan.Data.Dynamic
{
    // Singleton little class that returns default values.
    public class NullContainer : DynamicObject
    {
        public static readonly object Default = new NullContainer();
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = DataTypes.GetDefaultValue(binder.ReturnType);
            return true;
        }
    }
}
