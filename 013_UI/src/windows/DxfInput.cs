/*
 * Grid row for one DXF entity. Setting an expression evaluates it against the entity and publishes
 * the text result through property change notifications, with Result raised before Expression.
 */
using Sydevan.CAM.Expressions.Engines.Devexpress;
using DevExpress.Mvvm.DataAnnotations;
using netDxf.Entities;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace UI.windows
{
    public class DxfInput : INotifyPropertyChanged
    {
        [Display(AutoGenerateField = false)]
        public EntityObject EntityObject { get; set; }
        [ReadOnly(true)]
        public string LayerName { get; set; }
        [ReadOnly(true)]
        public string Name { get; set; }




        [GridEditor(TemplateKey = "condition")]
        public string Expression
        {
            get => _expression;
            set
            {
                _expression = value;

                // A null or empty expression skips evaluation, so Result keeps its previous value
                // while Expression is still stored and notified.
                if (!string.IsNullOrEmpty(value))
                {
                    Result = DevexpressEngine.EvaluateToString(EntityObject, value, "error");
                    OnPropertyChanged("Result");
                }
                OnPropertyChanged("Expression");
            }
        }
        private string _expression { get; set; }

        [ReadOnly(true)]
        public string Result { get; set; }

        public DxfInput(EntityObject entityObject)
        {
            EntityObject = entityObject;
            // Name is the entity's runtime type name, such as Line or Circle, not a user-given
            // name.
            Name = entityObject.GetType().Name;
            // The entity and its Layer must be non-null here, or construction throws.
            LayerName = entityObject.Layer.Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
