/*
 * Connects the page to a ContextViewModel held in its BindingContext: the "id" navigation query
 * value becomes the model's ContextID, and each appearance runs the model's load command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using QuizApp.ViewModels;
using System;
using System.ComponentModel;
using System.CodeDom.Compiler;
using Xamarin.Forms.Xaml.Diagnostics;
using QuizApp.Resources.Strings;


namespace QuizApp.Views
{
	// Learn more about making custom code visible in the Xamarin.Forms previewer
	// by visiting https://aka.ms/xamarinforms-previewer
	[DesignTimeVisible(false)]
	[QueryProperty(nameof(ContextId), "id")]
	public partial class ContextPage : ContentPage
	{

		public string ContextId
		{
			set
			{
				// A null or empty id leaves ContextID unchanged; otherwise the value is
				// URL-unescaped before parsing, so "%2D7" gives -7, and non-numeric text makes
				// Int64.Parse throw.
				if (!string.IsNullOrEmpty(value))
				{
					var VM = this.BindingContext as ContextViewModel;
					if (VM != null)
						VM.ContextID = Int64.Parse(Uri.UnescapeDataString(value));
				}
			}
		}


		public ContextPage()
		{
			InitializeComponent();

		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// If the binding context is not a ContextViewModel, nothing is loaded.
			var VM = this.BindingContext as ContextViewModel;
			if (VM != null)
				VM.LoadContextCommand.Execute(null);
		}
	}
}
