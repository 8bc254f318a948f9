/*
 * WPF control code-behind that exposes a comm-status view model through the Parameter dependency
 * property and clears that model's comm status when its routed-event handler runs.
 */
using System.Windows;
using System.Windows.Controls;
using Sympholight.PropertyEditor.RdmModel;


namespace Sympholight.PropertyEditor.ValueEditors.RdmEditors
{
	/// <summary>
	/// Interaktionslogik für RdmCommStatusParameterEditorControl.xaml
	/// </summary>
	public partial class RdmCommStatusParameterEditorControl
	{
		#region DependencyProperties

		/// <summary>
		/// The default value is null, so Parameter stays null until a binding or caller supplies a
		/// view model.
		/// </summary>
		public static readonly DependencyProperty ParameterProperty = System.Windows.DependencyProperty.Register("Parameter", typeof(RdmCommStatusParameterVM), typeof(RdmCommStatusParameterEditorControl), new System.Windows.UIPropertyMetadata(null));


		public RdmCommStatusParameterVM Parameter
		{
			get { return (RdmCommStatusParameterVM)GetValue(ParameterProperty); }
			set { SetValue(ParameterProperty, value); }
		}
		
		#endregion

		public RdmCommStatusParameterEditorControl()
		{
			InitializeComponent();
		}


		/// <summary>
		/// This handler assumes Parameter has already been set, because it calls into the view
		/// model without checking for null.
		/// </summary>
		private void ClearParameter(object sender, RoutedEventArgs e)
		{
			Parameter.ClearCommStatus();
		}
	}
}
