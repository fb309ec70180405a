/*
 * Checks the step chain that Wizard builds. The first test walks a two-step wizard to its end
 * message. The second runs the final step twice with restart and expects the end callback to run
 * each time.
 */
using System.Threading.Tasks;
using Sydevan.Data.Business;
using Sydevan.UI;
using Xunit;

namespace Sydevan.Tests._002
{
    public class WizardTests
    {
        class Step : BusinessEntity
        {
        }

        // The chain that ShowWizardDialog walks: each Continue hands on the next step, the last one
        // produces the end message once.
        [Fact]
        public async Task ContinueWalksTheChainToItsEndMessage()
        {
            var first = Wizard.CreateWizard(new Step());
            first.ContinueWith(w => w.CreateNext(new Step()).EndWith(x => "Done"));

            var second = await first.Continue();
            Assert.Equal(1, second.Step);
            Assert.Same(first, second.Prev);
            Assert.True(second.IsFinalStep);
            Assert.False(second.IsDone);

            var end = await second.Continue();
            Assert.Same(second, end);
            Assert.Equal("Done", end.EndMessage.Text);
            Assert.True(end.IsDone);
            // Once the wizard is done, a further Continue is expected to give null, which ends a
            // walk.
            Assert.Null(await end.Continue());
        }

        [Fact]
        public async Task RestartKeepsTheFinalStep()
        {
            var calls = 0;
            // The counter records how many times the end callback runs; the test expects a text
            // starting with "E:" to come back as an error end message.
            var wizard = Wizard.CreateWizard(new Step()).EndWith(x => "E:Run " + ++calls);

            await wizard.Continue(restart: true);
            var end = await wizard.Continue(restart: true);

            Assert.Equal(2, calls);
            Assert.True(end.EndMessage.IsError);
            // With an error end message the step is expected to stay not done.
            Assert.False(end.IsDone);
        }
    }
}
