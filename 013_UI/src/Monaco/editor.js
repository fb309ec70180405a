// The plain editor of the script and template windows (WebBased.ExpressionEditor, WebBased.JavaScriptEditor,
// MonacoEditor, WebBased.AdvancedLiquidEditor): the text area "editor" holds the text that the window reads back with
// getValue(); what the window hands in is shown read-only beside it. The windows call these functions once the page
// has loaded.
function show(id, value) {
	document.getElementById(id).value = value == null ? "" : typeof value === "string" ? value : JSON.stringify(value, null, 2);
}

// Always a string: the windows cut the quotes off the JSON text that ExecuteScriptAsync returns and unescape the rest.
function getValue() {
	return document.getElementById("editor").value;
}

// JavaScript windows: the Context that ContextGenerator builds (the script, its declarations and the help lists).
function initEditor(context) {
	var expression = context.Expression || {};
	show("editor", expression.Input);
	show("declarations", expression.Context);
	show("help", context.Ui);
}

// The Liquid window: the template text.
function initEditorLiquid(text) {
	show("editor", text);
}

// The advanced Liquid window: the UI part of its ContextLiquid (the template, the filters, the name and sample data).
function initEditors(ui) {
	show("editor", ui.Script);
	show("context", { Name: ui.Name, Filters: ui.Filters, Data: ui.Data });
}

// The advanced Liquid window's answer to "evaluate": the template solved over its sample data, or the error.
function updatePreview(text) {
	show("preview", text);
}
