using System;
using Html5Encrypt;

static class Program
{
	// Does what the native host does: an adapter with the UI language, the file from the command line, the dialog
	[STAThread]
	static unsafe void Main(string[] args)
	{
		NativeHtml5Adapter adapter = new NativeHtml5Adapter { Language = 1033 };
		new Html5EncryptForm(args[0], &adapter).ShowDialog();
	}
}
