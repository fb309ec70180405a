/*
 * Binds a TrueShape machine definition read from a .tmj file to the shared InfoMachine UI
 * properties, with the same wait-on-background-load getter as the guillotine wrapper. It differs
 * in that the unit is always millimetres and IsNesting keeps the base value true.
 */
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.Common.helper;
using Sydevan.CAM.CommonExport.Entities.TrueShape;
using Sydevan.CAM.Converter;
using Serilog;
using System.Linq;
using UI.ExpressionEditorEnt;
using UI.infoFiles;

namespace UI
{
    public class InfoMachineTrueShape : InfoMachine
    {
        public const string Kind = "TrueShape";
        /// <summary>
        /// Returns null without waiting when there is no load task and nothing is loaded; with a
        /// file and no loaded machine, it blocks until the background read ends.
        /// </summary>
        public MachineTrueShape machine
        {
            get
            {
                if (_machine == null && !string.IsNullOrEmpty(Path) && System.IO.File.Exists(Path))
                {
                    Log.Debug($"Waiting on reading machine from path {Path}");
                    loadMachineTask?.Wait();
                }
                return _machine;
            }
        }

        private MachineTrueShape _machine { get; set; }

        public override Sydevan.CAM.CommonExport.Interfaces.ICncMachine Machine => machine;

        public override string Name => machine?.Settings?.GeneralSettings?.Name;

        public override string? ImageBase64 => machine?.Settings?.GeneralSettings?.ImageBase64;

        public override string? ImagePath => machine?.Settings?.GeneralSettings?.pathToImage;

        public override bool IsDirty => this.machine?.isDirtyExternal ?? false;
        public override string? Description => "TrueShape to " + ExportType;
        public override string Group => Kind;

        public override Unit Unit => Unit.MM;

        public override ExpressionContext ExpressionContext => ExpressionContext.ASF_TS;

        public InfoMachineTrueShape(string PathToFile, bool preLoad) : base(PathToFile, preLoad)
        {
        }

        /// <summary>
        /// Sets no Path and no load task, so the getter returns this machine directly; Save and
        /// Validate take the name from the machine's own settings.
        /// </summary>
        public InfoMachineTrueShape(MachineTrueShape machine)
        {
            _machine = machine;
        }

        public override bool Save()
        {
            return machine.Save(CustomSettings.Settings.TemplateFolder);
        }

        public override bool Validate()
        {
            string extension = machine.GetFileExtension();
            return Utils.CheckName(Name) && Utils.CheckPath(CustomSettings.Settings?.TemplateFolder, Name, extension);
        }

        public override object GetContext()
        {
            return this.machine.Settings;
        }

        protected override void loadMachine()
        {
            var changedExtension = false;
            _machine = Export.GetTypedMachine<MachineTrueShape>(Path, out changedExtension);
        }
    }
}
