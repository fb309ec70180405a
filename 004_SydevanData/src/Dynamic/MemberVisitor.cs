using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;

namespace Sydevan.Data.Dynamic
{
    /// <summary>
    /// Obtiene el nombre de los campos utilizados en la expresión.
    /// Esto luego se utiliza para poder hacer el subset.
    /// </summary>
    /// <remarks>
    /// http://stackoverflow.com/questions/16305253/dynamic-select-in-linq-to-sql
    /// </remarks>
    public class MemberVisitor : ExpressionVisitor
    {
        /// <summary>
        /// Collects bare member names with no declaring type, so the same name reached through
        /// different paths is recorded once.
        /// </summary>
        public readonly HashSet<string> members = new HashSet<string>();

        protected override Expression VisitMember(MemberExpression node)
        {
            members.Add(node.Member.Name);
            return base.VisitMember(node);
        }

        protected override MemberAssignment VisitMemberAssignment(MemberAssignment node)
        {
            // Member initializers in projections such as new { A = ... } are counted too, not just
            // member reads.
            members.Add(node.Member.Name);
            return base.VisitMemberAssignment(node);
        }

        public static HashSet<string> GetMembers(Expression expr)
        {
            var walk = new MemberVisitor();
            walk.Visit(expr);
            return walk.members;
        }
    }
}
