// Stand-in for the DevExpress WPF registry of custom editors (EditorSettingsProvider), which no registry
// serves: maps a settings type to the factory of its editor.
using System;
using System.Collections.Generic;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Editors.Helpers
{
    public class EditorSettingsProvider
    {
        readonly Dictionary<Type, Func<IBaseEdit>> editorBySettings = new Dictionary<Type, Func<IBaseEdit>>();

        public static EditorSettingsProvider Default { get; } = new EditorSettingsProvider();

        public void RegisterUserEditor(Type editorType, Type editSettingsType, Func<IBaseEdit> createEditor, Func<BaseEditSettings> createEditSettings)
        {
            editorBySettings[editSettingsType] = createEditor;
        }

        /// <summary>A new editor for the settings, with the settings assigned; null for an unregistered kind.</summary>
        public IBaseEdit CreateEditor(BaseEditSettings settings)
        {
            if (!editorBySettings.TryGetValue(settings.GetType(), out var create))
            {
                return null;
            }
            var editor = create();
            settings.AssignToEdit(editor);
            return editor;
        }
    }
}
