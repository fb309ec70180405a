/*
 * Describes one entry offered for expressions: display text, a description and the expression to
 * insert, with content holding a group's children. Constructors fill it from a script method or
 * from a constant.
 */
using Sydevan.CAM.Expressions.Engines.Javascript.CustomFunctions;
using System.Collections.Generic;
using Sydevan.CAM.Common.Interfaces;
using IConstant = Sydevan.CAM.Common.Interfaces.IConstant;

namespace UI.Expressions
{
    public class InfoObject
    {
        public string text { get; set; }
        public string description { get; set; }
        public string expression { get; set; }

        public InfoObject()
        {
        }

        public InfoObject(ICustomMethodJs methodJs) : this()
        {
            text = methodJs.Name;
            description = methodJs.Description;
            expression = methodJs.DefaultExpression;
          
        }

        public InfoObject(IConstant constant) : this()
        {
            text = constant.Name;
            // A constant with no comment shows its value as the description. Its expression is
            // just its name, so inserting it writes the bare identifier.
            description =constant.Comment ?? constant.Value;
            expression = constant.Name; 
            
        }

        public List<InfoObject> nodes { get; set; }

        public List<InfoObject> content { get; set; }
    }
}
