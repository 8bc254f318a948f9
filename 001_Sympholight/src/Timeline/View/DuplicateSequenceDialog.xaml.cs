using System.Windows;

namespace Sympholight.Timeline.View
{
 /// <summary>
 /// Interaction logic for DuplicateSequenceDialog.xaml
 /// </summary>
 public partial class DuplicateSequenceDialog : ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow
 {
 /// <summary>
 /// Static, so it is shared across every instance of this dialog; the last one opened sets it.
 /// </summary>
 private static Torverex.Content.Model.DesignTimeContentObject _target;

 /// <summary>
 /// Initializes a new instance of the <see cref="DuplicateSequenceDialog"/> class.
 /// </summary>
 /// <param name="target">The target.</param>
 public DuplicateSequenceDialog(Torverex.Content.Model.DesignTimeContentObject target)
 {
 InitializeComponent();
 _target = target;
 // The suggested identifier comes from the owner's unique id for the target's current identifier.
 _defaultIdentifier = _target.Owner.GetUniqueId(_target, _target.GetPropertyValue<string, string>(Torverex.Content.Model.BaseContentClass.PropertyIdentifier));
 Result = false;
 _txtCopyTitle.Text = _target.GetPropertyValue<string, string>(Torverex.Content.Model.BaseContentClass.PropertyDisplayName) + " (Duplicated)";
 // Setting Identifier runs the validation callback, which sets _isIdentifierValid before OK can be
 // clicked.
 Identifier = _defaultIdentifier;
 }

 /// <summary>
 /// Read once, as the property's default, when IdentifierProperty is registered.
 /// </summary>
 static private string _defaultIdentifier = "dflt_identifier";

 /// <summary>
 /// <see cref="IdentifierProperty"/>
 /// </summary>
 public static DependencyProperty IdentifierProperty = DependencyProperty.Register("Identifier", typeof(string), typeof(DuplicateSequenceDialog), new FrameworkPropertyMetadata(_defaultIdentifier), IdentifierValidation);

 //stores the current validity of the currently bound identifier.
 private static bool _isIdentifierValid;

 /// <summary>
 /// Gets or sets the identifier.
 /// </summary>
 /// <value>The identifier.</value>
 public string Identifier
 {
 get { return (string)GetValue(IdentifierProperty); }
 set { SetValue(IdentifierProperty, value); }
 }

 private string _name;

 /// <summary>
 /// Gets the name.
 /// </summary>
 /// <value>The name.</value>
 public string Name
 {
 get { return _name; }
 private set { _name = value; }
 }


 private bool _result;

 /// <summary>
 /// Gets a value indicating whether this <see cref="DuplicateSequenceDialog"/> is result.
 /// </summary>
 /// <value><c>true</c> if result; otherwise, <c>false</c>.</value>
 public bool Result
 {
 get { return _result; }
 private set { _result = value; }
 }


 /// <summary>
 /// Validates the given Identifier.
 /// </summary>
 /// <param name="value">The <see cref="IdentifierProperty"/> to validate.</param>
 /// <returns><c>true</c> if valid; otherwise <c>false.</c></returns>
 private static bool IdentifierValidation(object value)
 {
 // The result is kept in a static field so the OK handler can read the last check.
 _isIdentifierValid = IsIdentifierValid(value as string);
 return _isIdentifierValid;
 }


 /// <summary>
 /// Handles the user clicking the "cancel" button.
 /// </summary>
 /// <param name="sender">The Source of the event.</param>
 /// <param name="e">The passed <c>RoutedEventArgs.</c></param>
 private void HandleClickOnCancel(object sender, RoutedEventArgs e)
 {
 Close();
 }

 /// <summary>
 /// Handles the user clicking the "ok" button.
 /// </summary>
 /// <param name="sender">The Source of the event.</param>
 /// <param name="e">The passed <c>RoutedEventArgs.</c></param>
 private void HandleClickOnOk(object sender, RoutedEventArgs e)
 {
 // OK does nothing while the identifier is invalid; the dialog stays open.
 if (_isIdentifierValid)
 {
 Name = _txtCopyTitle.Text;
 Result = true;
 Close();
 }
 }

 /// <summary>
 /// Determines if a given string is a valid identifier for the object.
 /// </summary>
 /// <param name="id">The string to test.</param>
 /// <returns><c>true</c> is the id is valid; otherwise <c>false</c>.</returns>
 private static bool IsIdentifierValid(string id)
 {
 // Null is invalid. Otherwise valid only if no object in the owner already has that identifier.
 // With no target yet, any non-null id passes.
 return id != null ? _target?.Owner.GetObjectByIdentifier(id) == null : false;
 }
 }
}
