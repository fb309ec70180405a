/*
 * Runs a multi-step process over business entities as a chain of steps linked backward through
 * Prev. Each step carries an entity and may hold a continuation that builds the next step, and a
 * final step that produces an end message. Continue runs the continuation if present, otherwise
 * the final step, each on a thread-pool task. It returns the next step, the same step after its
 * end message is set, or null when neither is set.
 */
using Sydevan.Data;
using Sydevan.Data.Business;

using System;
using System.Linq.Expressions;

namespace Sydevan.UI
{
    public abstract class Wizard
    {
        public Wizard Prev { get; protected set; } = null;
        /// <summary>
        /// The step number is found by walking Prev to the root. The root is 0, and a step created
        /// by two CreateNext calls is 2.
        /// </summary>
        public int Step => Prev == null ? 0 : Prev.Step + 1;
        public abstract UserMessage EndMessage { get; protected set; }

        public abstract BusinessEntity GetEntity();

        public abstract bool IsFinalStep { get; }
        public abstract bool IsDone { get; }
        public abstract bool HasContinuation { get; }

        public static Wizard<T> CreateWizard<T>(T entity) where T : BusinessEntity
        {
            return new Wizard<T>(entity, null);
        }

        public abstract System.Threading.Tasks.Task<Wizard> Continue(bool restart = false);
    }

    public class Wizard<T> : Wizard where T : BusinessEntity
    {
        public T Entity { get; private set; }

        public override BusinessEntity GetEntity()
        {
            return Entity;
        }

        private Func<T, Wizard> Continuation { get; set; }
        private Func<T, UserMessage> FinalStep { get; set; }

        public Wizard(T entity, Wizard prevStep)
        {
            Entity = entity;
            Prev = prevStep;
        }

        public Wizard<T> ContinueWith(Func<Wizard<T>, Wizard> nextWizard)
        {
            // The stored delegate ignores its argument and passes this wizard itself. Both
            // ContinueWith and EndWith return this, so a step can be configured in one chained
            // expression.
            Continuation = x => nextWizard(this);

            return this;
        }

        public Wizard<T> EndWith(Func<Wizard<T>, UserMessage> endMessage)
        {
            FinalStep = x => endMessage(this);

            return this;
        }

        public Wizard<N> CreateNext<N>(N entity) where N : BusinessEntity
        {
            return new Wizard<N>(entity, this);
        }

        /// <summary>
        /// A step with only EndWith is final but not done; once its final step has run without
        /// restart, FinalStep is null and IsDone becomes true.
        /// </summary>
        public override bool HasContinuation => Continuation != null || FinalStep != null;

        public override bool IsFinalStep => Continuation == null;

        public override UserMessage EndMessage { get; protected set; } = null;

        public override bool IsDone => !HasContinuation;

        public override async System.Threading.Tasks.Task<Wizard> Continue(bool restart = false)
        {
            Wizard result = null;

            if (Continuation != null)
            {
                var nextWizard = Continuation;
                // The delegate is copied to a local before the thread-pool task captures it.
                result = await System.Threading.Tasks.Task.Run(() => nextWizard(this.Entity));
            }
            else
            {
                if(FinalStep != null)
                {
                    EndMessage = await System.Threading.Tasks.Task.Run(() => FinalStep(this.Entity));

                    // With restart, FinalStep is kept so a later Continue produces the end message
                    // again.
                    if(!restart)
                        FinalStep = null;

                    result = this;
                }
            }

            return result;
        }
    }
}
