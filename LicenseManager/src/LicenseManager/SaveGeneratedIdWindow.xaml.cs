/*
 * Lets the user pick a file path and writes the strings in GeneratedIds to that file, one per
 * line. The constructor proposes a default path in the user's Personal folder. The Browse button
 * can replace that path through a save dialog. The Save button writes the file and closes the
 * window, so GeneratedIds must be set before Save is clicked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Module.Utility.Resources;
using Strings;

namespace LicenseManager;

public partial class SaveGeneratedIdWindow : MetroWindow
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<string> generatedIds;

	public List<string> GeneratedIds
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return generatedIds;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			generatedIds = value;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public SaveGeneratedIdWindow()
	{
		InitializeComponent();
		txtPath.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Lookup.bHuXj1eZwj(0));
		ErrorLabel.Content = string.Empty;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void BtnBrowse_Click(object sender, RoutedEventArgs e)
	{
		SaveFileDialog saveFileDialog = new SaveFileDialog();
		saveFileDialog.Filter = string.Format(Lookup.bHuXj1eZwj(24), Module.Utility.Resources.Resources.TextFiles);
		bool? flag = saveFileDialog.ShowDialog(this);
		// Only a confirmed dialog, where ShowDialog returns true, replaces the path; cancelling
		// leaves the current path as it was.
		if (flag.GetValueOrDefault() == true & flag.HasValue)
		{
			txtPath.Text = saveFileDialog.FileName;
			ErrorLabel.Content = string.Empty;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void BtnSave_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			string text = txtPath.Text;
			// The suffix is appended only when it is missing, so a path that already ends with it
			// is not doubled.
			if (!text.EndsWith(Lookup.bHuXj1eZwj(46)))
			{
				text += Lookup.bHuXj1eZwj(46);
			}
			File.WriteAllLines(text, GeneratedIds.ToArray());
			MessageBox.Show(this, Module.Utility.Resources.Resources.FileSuccessfullySaved, Module.Utility.Resources.Resources.Information, MessageBoxButton.OK);
			Close();
		}
		catch (Exception)
		{
			// Any failure lands here, including a null GeneratedIds or a path that can't be
			// written. The window stays open and shows the error, so the user can choose another
			// path and retry.
			ErrorLabel.Content = Module.Utility.Resources.Resources.SaveLicFailed;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void BtnClose_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}
}
