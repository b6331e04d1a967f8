// DebugID.LogCallback: a source of text to show in the debug log
public delegate string GetStringDelegate();
