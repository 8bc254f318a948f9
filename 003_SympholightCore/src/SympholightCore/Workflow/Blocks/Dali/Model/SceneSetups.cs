/*
 * Models the per-scene settings of a DALI group block and how they are stored. DaliSceneSetup
 * holds a scene's number, name, enabled flag, ramp gradient, control mode and formula. Setting
 * Formula tokenizes it, test-parses it with a MathParser, records a FormulaError and fills
 * FormulaVariables with the variable names found. DaliSceneSetupList stores the setups as Base64
 * of UTF-8 XML, and reading that text always yields sixteen entries, with defaults filling any
 * gaps. ValidateFormulasAndExtractVariables gathers the variables of every enabled, error-free
 * formula into one set.
 */
using Torverex.Base.Utils;
using Mathos.Parser;
using SympholightCore.Workflow.Blocks.Dali;
using SympholightCore.Workflow.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    [Serializable]
    public class DaliSceneSetup : INotifyPropertyChanged
    {
        public static readonly string DefaultSceneName = DaliResources.DefaultSceneName;

        [XmlAttribute("SceneNo")]
        public string SceneNo { get; set; }
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }

        public enum FormulaErrorType
        {
            NoError = 0,
            ParenthesisError = 1,
            VariableNameError = 2,
            CalculationError = 3
        }

        /// <summary>
        /// Setting the error also sets HasFormulaError. That raises PropertyChanged only when the
        /// flag flips; FormulaError raises no notification itself.
        /// </summary>
        [XmlIgnore]
        public FormulaErrorType FormulaError
        {
            get { return _formulaError; }
            set
            {
                _formulaError = value;
                HasFormulaError = _formulaError != FormulaErrorType.NoError;
            }
        }

        FormulaErrorType _formulaError;

        [XmlIgnore]
        public bool HasFormulaError
        {
            get { return _hasFormulaError; }
            set
            {
                if (_hasFormulaError == value) return;
                _hasFormulaError = value;
                OnPropertyChanged(nameof(HasFormulaError));
            }
        }

        bool _hasFormulaError;

        string _formula = string.Empty;
        [XmlAttribute("Formula")]
        public string Formula
        {
            get => _formula;
            set
            {
                // An unchanged value returns early, so parsing happens only on a real change.
                // Because the field starts as an empty string, the default constructor's Formula =
                // "" does no parsing.
                if (_formula == value) return;
                _formula = value;
                FormulaErrorType formulaError;
                // Uses a new parser each time with the test parse enabled. A formula must tokenize
                // cleanly and also evaluate with every variable set to 1, and on any error the
                // variable dictionary ends up empty.
                SetFormulaVariables(ValidateFormulaAndExtractVariables(value, new MathParser(true, true, true, (CultureInfo)null), out formulaError, true));
                FormulaError = formulaError;
            }
        }

        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }
        [XmlAttribute("RampGradient")]
        public double RampGradient { get; set; }
        [XmlAttribute("ValueControlMode")]
        public DaliTargetValueControlMode ValueControlMode { get; set; }
        /// <summary>
        /// Keys are variable names from the formula and values start as null. The dictionary is not
        /// written to XML.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>> FormulaVariables
        {
            get => _formulaVariables;
            set => _formulaVariables = value;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>> _formulaVariables = new Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>>();

        // Constructor 
        public DaliSceneSetup()
        {
            SceneNo = "";
            DisplayName = "";
            Enabled = false;
            Formula = "";
            RampGradient = 1;
            ValueControlMode = DaliTargetValueControlMode.Direct;
            FormulaVariables = new Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>>();
        }

        public DaliSceneSetup(string sceneNo, string displayName, bool enabled, string formula, double rampGradient, DaliTargetValueControlMode valueControlMode)
        {
            SceneNo = sceneNo;
            DisplayName = displayName;
            Enabled = enabled;
            Formula = formula;
            RampGradient = rampGradient;
            ValueControlMode = valueControlMode;
            FormulaVariables = new Dictionary<string, Tuple<RuntimeDataPort, RuntimeBlockProperty>>();
        }

        //Helper Methods

        public void SetFormulaVariables(HashSet<string> variables)
        {
            // Replaces the dictionary's contents with the given names, each mapped to null. A
            // duplicate key would be swallowed by the empty catch. A null set throws in foreach,
            // after the dictionary has already been cleared.
            FormulaVariables.Clear();
            foreach (var variable in variables)
            {
                try
                {
                    FormulaVariables.Add(variable, null);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Example: sceneNo 3 gives SceneNo "3" and a display name made of DefaultSceneName, the
        /// post-fix resource and "3". The setup is disabled, with the default group formula, ramp
        /// gradient 1 and the enum's default control mode.
        /// </summary>
        public static DaliSceneSetup CreateDefaultDaliSceneSetup(int sceneNo)
        {
            return new DaliSceneSetup(sceneNo.ToString(), DefaultSceneName + DaliResources.SceneNameIncludingNoPostFix + sceneNo.ToString(), false, DaliResources.GroupBlockSceneSetupDefaultFormula, 1, default(DaliTargetValueControlMode));
        }

        /// <summary>
        /// Walks the tokens once and skips known functions, operators and local variables.
        /// Remaining "(" and ")" tokens are counted, constants are skipped, and tokens matching
        /// VariableRegex are collected. Any other token stops the walk with VariableNameError, as
        /// does a count that drops below zero, which gives ParenthesisError.
        /// </summary>
        public static HashSet<string> ValidateFormulaAndExtractVariables(string newValue, MathParser parser, out FormulaErrorType formulaError, bool parseFormula = false)
        {
            formulaError = FormulaErrorType.NoError;
            var tokens = parser.GetTokens(newValue);
            var variables = new HashSet<string>();
            int numOpenParentheses = 0;

            foreach (var token in tokens)
            {
                if (parser.LocalFunctions.ContainsKey(token) ||
                    parser.OperatorList.Contains(token) ||
                    parser.LocalVariables.ContainsKey(token))
                {
                    continue;
                }

                if (token == "(")
                {
                    numOpenParentheses++;
                }
                else if (token == ")")
                {
                    numOpenParentheses--;
                    if (numOpenParentheses < 0)
                    {
                        formulaError = FormulaErrorType.ParenthesisError;
                        break;
                    }
                }
                else if (DaliGroupBlock.ConstRegex.IsMatch(token))
                {
                    continue;
                }
                else if (DaliGroupBlock.VariableRegex.IsMatch(token))
                {
                    variables.Add(token);
                }
                else
                {
                    formulaError = FormulaErrorType.VariableNameError;
                    break;
                }
            }

            // This runs even after a VariableNameError break, so an unbalanced count at that point
            // overwrites the error with ParenthesisError.
            if (numOpenParentheses != 0)
            {
                formulaError = FormulaErrorType.ParenthesisError;
            }

            // The test parse gives every collected variable the value 1 so the parser can
            // evaluate. It runs even after an earlier error, and any exception replaces that error
            // with CalculationError. Clearing LocalVariables afterwards empties the parser's whole
            // variable table, not only the entries added here.
            if (parseFormula)
            {
                try
                {
                    foreach (var variable in variables)
                    {
                        parser.LocalVariables[variable] = 1;   // need some dummy value
                    }
                    parser.ProgrammaticallyParse(newValue, true, true);
                }
                catch (Exception)
                {
                    formulaError = FormulaErrorType.CalculationError;
                }
                finally
                {
                    parser.LocalVariables.Clear();
                }
            }
            // Any error empties the result, so callers never get variables from an invalid
            // formula.
            if (formulaError != FormulaErrorType.NoError)
            {
                variables.Clear();
            }

            return variables;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [Serializable]
    public class DaliSceneSetupList : List<DaliSceneSetup>, ISerializableData
    {
        public DaliSceneSetupList()
        { }

        public static readonly DaliSceneSetupList Empty = new DaliSceneSetupList();

        public DaliSceneSetupList(string serializedData)
        {
            Deserialize(serializedData);
        }

        /// <summary>
        /// Orders lists by ordinal comparison of their serialized Base64 text, so two lists are
        /// equal only when they serialize identically. obj must be a DaliSceneSetupList, or the
        /// cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = (DaliSceneSetupList)obj;
            return String.Compare(this.Serialize(), other.Serialize(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Serializes the list to XML, then encodes the XML text as UTF-8 bytes and Base64;
        /// Deserialize reverses these steps.
        /// </summary>
        private string GetXmlText()
        {
            StringWriter sw = new StringWriter();
            XmlSerializer ser = new XmlSerializer(typeof(DaliSceneSetupList));
            ser.Serialize(sw, this);
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sw.ToString()));
        }

        /// <summary>
        /// Decodes Base64 and UTF-8, then reads the XML with character checking turned off. Each
        /// setup read this way goes through the Formula setter, so its formula is validated during
        /// reading. The list is then rebuilt with exactly sixteen entries: items past index 15 are
        /// dropped, and missing or null ones become defaults. For example, a stored list of three
        /// setups becomes those three plus defaults for scenes 3 to 15.
        /// </summary>
        private void Deserialize(string xmlText)
        {
            var utfText = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(xmlText ?? string.Empty));
            StringReader sr = new StringReader(utfText);
            DaliSceneSetupList dd;
            var ser = new XmlSerializer(typeof(DaliSceneSetupList));
            using (var xmlReader = XmlReader.Create(sr, new XmlReaderSettings { CheckCharacters = false }))
            {
                dd = (DaliSceneSetupList)ser.Deserialize(xmlReader);
            }
            // Clear comes after deserialization, so an exception above leaves the current contents
            // in place.
            Clear();
            for (int i = 0; i < 16; i++)
            {
                var datum = dd.Count > i ? dd[i] : null;
                if (datum == null)
                    datum = DaliSceneSetup.CreateDefaultDaliSceneSetup(i);
                var dsc = datum;
                this.Add(dsc);
            }
        }

        public override string ToString()
        {
            return DaliResources.ScenesToStringAbbrevation;
        }

        public string Serialize()
        {
            return GetXmlText();
        }

        // utility method to validate all formulas of the dali scene setups
        // and extract all variables used in the formulas, which must be enabled
        public static HashSet<string> ValidateFormulasAndExtractVariables(DaliSceneSetupList sceneSetups)
        {
            var variables = new HashSet<string>();
            // A null list yields an empty set.
            if (sceneSetups == null) return variables;
            // One parser serves all setups. Without the test parse, its variable table is neither
            // filled nor cleared here.
            var parser = new MathParser(true, true, true, (CultureInfo)null);
            foreach (var sceneSetup in sceneSetups)
            {
                // Disabled setups are skipped and keep their existing FormulaVariables. Enabled
                // ones are revalidated without the test parse, so CalculationError cannot arise
                // here, and the error found is not written back to FormulaError.
                if (sceneSetup.Enabled)
                {
                    DaliSceneSetup.FormulaErrorType error;
                    var newVariables = DaliSceneSetup.ValidateFormulaAndExtractVariables(sceneSetup.Formula, parser, out error);
                    sceneSetup.SetFormulaVariables(newVariables);

                    if (error == DaliSceneSetup.FormulaErrorType.NoError)
                    {
                        foreach (var variable in newVariables)
                        {
                            if (!variables.Contains(variable))
                            {
                                variables.Add(variable);
                            }
                        }
                    }
                }
            }
            return variables;
        }

        /// <summary>
        /// Sixteen default setups numbered 0 to 15, the same count Deserialize always produces.
        /// </summary>
        internal static DaliSceneSetupList CreateDefaultList()
        {
            var list = new DaliSceneSetupList();
            for (int i = 0; i < 16; i++)
            {
                list.Add(DaliSceneSetup.CreateDefaultDaliSceneSetup(i));
            }
            return list;
        }
    }
}
