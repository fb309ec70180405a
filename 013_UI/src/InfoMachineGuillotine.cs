/*
 * Binds a guillotine machine definition read from an .mj file to the shared InfoMachine UI
 * properties. Every member reads through the machine getter, which waits on the background load
 * started by the base constructor while nothing is loaded, so the first property read may block
 * until the file is parsed. WithMachine attaches an in-memory machine without a file.
 */
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.Common.helper;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.Converter;
using System.Linq;
using UI.ExpressionEditorEnt;
using UI.infoFiles;

namespace UI
{
    public class InfoMachineGuillotine : InfoMachine
    {
        public const string Kind = "Guillotine";
        /// <summary>
        /// Waits only when a file exists and nothing is loaded yet; when there is no load task, it
        /// returns the current value, possibly null, at once.
        /// </summary>
        public Machine machine
        {
            get
            {
                if (_machine == null && !string.IsNullOrEmpty(Path) && System.IO.File.Exists(Path))
                {
                    Serilog.Log.Debug("Waiting on reading machine from path " + Path);
                    loadMachineTask?.Wait();
                }
                return _machine;
            }
        }

        private Machine _machine { get; set; }

        public override Sydevan.CAM.CommonExport.Interfaces.ICncMachine Machine => machine;

        public override string Name => machine?.settings?.Name;

        public override string? ImageBase64 => machine?.settings?.generalSettings?.ImageBase64;

        public override string? ImagePath => machine?.settings?.generalSettings?.pathToImage;

        public override bool IsDirty => this.machine?.isDirtyExternal ?? false;
        public override string? Description => "Guillotine to " + ExportType;
        public override string Group => Kind;

        /// <summary>
        /// Falls back to millimetres when the machine or its unit settings are missing.
        /// </summary>
        public override Unit Unit => machine?.settings?.unitSettings?.Unit ?? Unit.MM;

        public override bool IsNesting => machine?.IsNesting()??false;

        public override ExpressionContext ExpressionContext => ExpressionContext.R41;

        public override bool Save()
        {
            return machine.Save(CustomSettings.Settings.TemplateFolder);
        }

        /// <summary>
        /// Requires both a valid name and a valid target path built from the template folder, the
        /// name and the machine's file extension.
        /// </summary>
        public override bool Validate()
        {
            string extension = machine.GetFileExtension();
            return Utils.CheckName(Name) && Utils.CheckPath(CustomSettings.Settings?.TemplateFolder, Name, extension);
        }

        public override object GetContext()
        {
            return this.machine.settings;
        }

        public InfoMachineGuillotine() : base()
        {
        }

        public InfoMachineGuillotine(string PathToFile, bool preLoad) : base(PathToFile, preLoad)
        {
        }

        internal InfoMachineGuillotine WithMachine(Machine machine)
        {
            this._machine = machine;
            return this;
        }

        /// <summary>
        /// Will be called in background thread
        /// </summary>
        protected override void loadMachine()
        {
            var changedExtension = false;
            // When the reader reports a changed extension, the machine is written again into the
            // template folder.
            _machine = Export.GetTypedMachine<Machine>(Path, out changedExtension);

            if (changedExtension)
                _machine.Save(CustomSettings.Settings.TemplateFolder);
        }
    }

}
