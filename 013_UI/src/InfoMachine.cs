/*
 * Wraps machine definition files so the UI can bind to a machine's name, image, unit and feature
 * flags without knowing the concrete machine type, and keeps them in the shared AllMachines list.
 * loadAll scans the template folder and builds one guillotine wrapper per .mj file and one
 * TrueShape wrapper per .tmj file. Each wrapper starts reading its file on a background task, and
 * the subclasses' machine getters block on that task the first time they are read. Most capability
 * flags test which Supports interfaces the machine implements, and some also ask the licence
 * registry. infoProductionPath does the same for .psj production strategies, which it loads lazily
 * on first access.
 */
using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.Machines;
using Sydevan.CAM.CommonExport.Entities.Machines.Edge;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using Sydevan.CAM.CommonExport.Entities.TrueShape;
using Sydevan.CAM.CommonExport.Interfaces;
using Sydevan.CAM.ConvertGCODE.Generic.FormatSpecific;
using Sydevan.CAM.Converter;
using Sydevan.CAM.Converter.ExportEntities;
using Sydevan.CAM.Licensing;
using Fluid;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using UI.ExpressionEditorEnt;
using UI.infoFiles;

namespace UI
{
    public abstract class InfoMachine : INotifyPropertyChanged, IInfoFile
    {
        public InfoMachine()
        {
        }

        /// <summary>
        /// Path must be set before preloadMachine starts, because the background loadMachine reads
        /// it. With preLoad false no task exists, and the subclass getter returns whatever _machine
        /// already holds.
        /// </summary>
        protected InfoMachine(string PathToFile,  bool preLoad)
        {
            Path = PathToFile;
            if (preLoad)
                preloadMachine();
        }

        public abstract ICncMachine Machine { get; }
        public abstract string Name { get; }
        public abstract string? ImageBase64 { get; }
        public abstract string? Description { get; }
        public abstract string? Group { get; }
        public abstract bool IsDirty { get; }
        public abstract string? ImagePath { get; }
        public abstract Unit Unit { get; }
        public abstract ExpressionContext ExpressionContext { get; }

        public static ObservableCollection<InfoMachine> AllMachines { get; private set; } = new ObservableCollection<InfoMachine>();
        /// <summary>
        /// Set by preloadMachine and otherwise null; the subclass getters wait on it before reading
        /// their machine, which keeps UI reads from seeing a half-loaded machine.
        /// </summary>
        protected Task loadMachineTask { get; private set; }
        public string Path { get; set; }
        /// <summary>
        /// Reads the global settings rather than a field, so every instance compares the one stored
        /// default with its own Path using a case-sensitive ordinal match. Setting true stores this
        /// Path, and setting false clears the stored default whatever path it holds. Each set
        /// writes the settings at once.
        /// </summary>
        public bool isDefault
        {
            get => !string.IsNullOrEmpty(CustomSettings.Settings.stdMachine) && CustomSettings.Settings.stdMachine.Equals(Path);
            set
            {
                if (!value)
                {
                    CustomSettings.Settings.stdMachine = null;
                    CustomSettings.Settings.save();
                }
                else
                {
                    CustomSettings.Settings.stdMachine = Path;
                    CustomSettings.Settings.save();
                }
            }
        }
        public string Image { get => ImageBase64; }
        public string ExportType => Machine?.GetExportFileType().ToString();

        public bool IsGenericGcode => Machine?.GetExportFileType() == ExportFileType.GENERICGCODE;

        public Visibility ShowForGuillotine=>Machine is Sydevan.CAM.CommonExport.Entities.Machines.Machine ? Visibility.Visible : Visibility.Collapsed;

        public bool SupportsVariables => Machine is IMachSupportsVariables;

        public bool SupportsTools => Machine is IMachSupportsTools;
        public bool SupportsCalls => Machine is IMachSupportsCalls;

        /// <summary>
        /// Labels need all three: the label interface, a nesting machine and registry permission
        /// for this export type.
        /// </summary>
        public bool SupportsLabels => Machine is IMachSupportsLabels && Machine.IsNesting() && MainWindow.Registry.LabelTypeAllowed(ExportType);

        public bool SupportsEdging => Machine is IMachSupportsEdges && MainWindow.Registry.isAllowed(ExportType, licType.Edging);

        public bool SupportsAdvancedEdging
        {
            get
            {
                return SupportsEdging && ExportType != ExportFileType.cnc.ToString();
            }
        }

        /// <summary>
        /// Visible only for a known export type that is not generic G-code. With no machine,
        /// ExportType is null, null == false evaluates to false, and the result is Hidden.
        /// </summary>
        public Visibility SupportsMultiDrill => ExportType?.Equals(ExportFileType.GENERICGCODE.ToString()) == false ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// True only for the andi and andiP export types; a null ExportType gives false.
        /// </summary>
        public bool SupportsHingeTool => ExportType?.Equals(ExportFileType.andi.ToString()) == true || ExportType?.Equals(ExportFileType.andiP.ToString()) == true;

        public bool SupportsReporting => Machine is IMachSupportsReporting;

        public bool SupportsProbing => Machine is IMachSupportsProbing && !Machine.IsNesting();

        public bool SupportFormatSpecific => Machine is IMachSupportsFormatSpecific;

        public virtual bool IsNesting { get; } = true;

        public MachineVariables Variables => (Machine as IMachSupportsVariables)?.GetVariables();

        public MachineTools Tools => (Machine as IMachSupportsTools)?.GetTools();

        public MachineCalls Calls => (Machine as IMachSupportsCalls)?.GetCalls();

        /// <summary>
        /// Each settings accessor from here on returns null unless its Supports flag holds, so
        /// bindings get null instead of a member call on a null cast.
        /// </summary>
        public ILabelSettings LabelSettings => SupportsLabels ? (Machine as IMachSupportsLabels).GetLabelSettings() : null;

        public CncEdgeStrategies CncEdgeStrategies => SupportsEdging ? (Machine as IMachSupportsEdges).GetEdgeStrategies() : null;

        public Reporting ReportSettings => SupportsReporting ? (Machine as IMachSupportsReporting).GetReportingSettings() : null;

        public ProbingToolSettings ProbingSettings => SupportsProbing ? (Machine as IMachSupportsProbing).ProbingSettings : null;

        public object FormatSpecificSettings => SupportFormatSpecific ? (Machine as IMachSupportsFormatSpecific).GetFormatSpecificSettings() : null;
        public ToolSettings ToolDefinitionSettings => IsGenericGcode ? (FormatSpecificSettings as GenericGcodeSetting).ToolSettings : null;

        public override string ToString()
        {
            return Name;
        }

        public static ObservableCollection<InfoMachine> GetAllMachines()
        {
            return AllMachines;
        }

        internal static void Refresh()
        {
            loadAll();
        }

        /// <summary>
        /// Returns without clearing when the template folder is missing, so the previous list
        /// stays. Otherwise the list is rebuilt with all .mj wrappers first and then all .tmj
        /// wrappers, each group sorted by path.
        /// </summary>
        private static void loadAll()
        {
            Log.Debug("Loading all machines");
            var folder = CustomSettings.Settings.TemplateFolder;
            if (!System.IO.Directory.Exists(folder ?? ""))
                return;

            AllMachines.Clear();

            var mjFiles = System.IO.Directory.GetFiles(folder, "*.mj");
            var tmjFiles = System.IO.Directory.GetFiles(folder, "*.tmj");

            mjFiles.OrderBy(x => x)?.ToList().ForEach(path =>
            {
                // The try covers construction only. The file itself is read on a background task,
                // so a read failure is not logged here; it is rethrown as an AggregateException
                // when a machine getter waits on that task.
                try
                {
                    var Info = new InfoMachineGuillotine(path, true);
                    if (Info != null)
                        AllMachines.Add(Info);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"Not able to load machine from {path}");
                }
            });
            
            tmjFiles.OrderBy(x => x)?.ToList().ForEach(path =>
            {
                try
                {
                    var Info = new InfoMachineTrueShape(path,true);
                    if (Info != null)
                        AllMachines.Add(Info);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"Not able to load machine from {path}");
                }
            });
        }

        public static string GetFilterTemplate() => "Machine (*.mj)|*.mj|All files (*.*)|*.*";

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// isDefault has no change tracking of its own, so after the default moves, each affected
        /// instance must raise this notification for its bindings to update.
        /// </summary>
        public void updateStateIsDefault()
        {
            OnPropertyChanged(nameof(isDefault));
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }

            AllMachines.Remove(this);
            return true;
        }

        /// <summary>
        /// Will be run in a different background thread
        /// So more threads and higher load speed
        /// Calls loadMachine() for the actual loading
        /// </summary>
        private void preloadMachine()
        {
            // loadAll therefore returns before any file is parsed, and readers must go through the
            // subclass getters, which wait on this task.
            loadMachineTask = Task.Run(() =>
            {
                loadMachine();
            });
        }
        public abstract bool Save();
        public abstract bool Validate();

        public abstract object GetContext();

        /// <summary>
        /// Will be called in background thread
        /// </summary>
        protected abstract void loadMachine();

    }

    public class infoProductionPath : IInfoFile
    {
        public string Path { get; set; }

        public string Name => productionPath?.Name ?? string.Empty;

        /// <summary>
        /// While the strategy is null, for example when Path is empty or no file exists there,
        /// every access tries the read again and then returns null.
        /// </summary>
        public ProductionStrategy productionPath
        {
            get
            {
                if (_productionPath == null)
                    setProductionPath(Path);
                return _productionPath;
            }
        }

        private ProductionStrategy _productionPath { get; set; }
        public string Image => productionPath.pathImage;

        /// <summary>
        /// Yields, for example, "steps 3" for three steps, or "steps " with a trailing space when
        /// no strategy or step list is loaded.
        /// </summary>
        public string Description => $"steps {productionPath?.steps?.Count}";

        public string Group => string.Empty;

        public bool IsDirty => false;

        public bool IsAsfBased => productionPath?.InternalType == SydevanFileType.ASF;

        public Visibility ShowWhenAsfBased => IsAsfBased ? Visibility.Visible : Visibility.Collapsed;
        public Visibility ShowWhenXmlBased => !IsAsfBased ? Visibility.Visible : Visibility.Collapsed;

        public static ObservableCollection<infoProductionPath> InfoProductionPaths { get; private set; } = new ObservableCollection<infoProductionPath>();

        public infoProductionPath(string Path)
        {
            this.Path = Path;
        }

        /// <summary>
        /// Saves at once through the parameterless Save. With no Path yet, that writes Name plus
        /// .psj into the template folder and keeps the result as Path.
        /// </summary>
        public infoProductionPath(ProductionStrategy strat)
        {
            _productionPath = strat;
            Save();
        }

        public infoProductionPath() { }

        private void setProductionPath(string path)
        {
            if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
            {
                _productionPath = ProductionStrategy.Read(path);
            }
        }

        /// <summary>
        /// Falls back to Path when no target is given, and returns false without writing when the
        /// strategy cannot be loaded.
        /// </summary>
        public bool Save(string savePath = null)
        {
            if (string.IsNullOrEmpty(savePath))
                savePath = Path;

            if (productionPath == null)
                return false;

            productionPath.Save(savePath);
            return true;
        }

        /// <summary>
        /// Reading productionPath may load the strategy first. Returns false only when it cannot be
        /// loaded.
        /// </summary>
        public bool Delete(string deletePath = null)
        {
            if (string.IsNullOrEmpty(deletePath))
                deletePath = Path;

            if (productionPath == null) return false;

            if (System.IO.File.Exists(deletePath))
            {
                System.IO.File.Delete(deletePath);
            }

            return true;
        }

        /// <summary>
        /// The list is cleared before the folder check, so a missing folder leaves it empty and
        /// throws. Each .psj file is loaded eagerly here, in the order GetFiles returns, and each
        /// step's path is checked against the file's location.
        /// </summary>
        internal static void ReadAllProductionPaths()
        {
            var folder = CustomSettings.Settings.TemplateFolder;

            InfoProductionPaths.Clear();

            if (!System.IO.Directory.Exists(folder ?? ""))
                throw new System.IO.DirectoryNotFoundException("Directory not found " + folder);

            var xmlFiles = System.IO.Directory.GetFiles(folder, "*.psj");

            foreach (var xmlFile in xmlFiles)
            {
                infoProductionPath info = new infoProductionPath(xmlFile);
                if (info.productionPath?.steps != null)
                foreach (var step in info.productionPath.steps)
                {
                    step.CheckRelativePath(xmlFile);
                }
                InfoProductionPaths.Add(info);
            }
        }

        public bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Calls with no argument resolve here, including the constructor's call; it returns the
        /// strategy's own save result.
        /// </summary>
        public bool Save()
        {
            if (string.IsNullOrEmpty(Path))
            {
                Path = System.IO.Path.Combine(CustomSettings.Settings.TemplateFolder, Name + ".psj");
            }
            return productionPath.Save(Path);
        }

        public object GetContext()
        {
            return productionPath;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }
            return false;
        }
    }
}
