/*
 * Pairs a Revit parameter Binding with its Definition as two settable properties, with a
 * constructor that sets both at once.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
    public class ParameterBindingInformation
    {
        public Binding BindingType { get; set; }
        public Definition DefinitionInfo { get; set; }

        public ParameterBindingInformation()
        { }

        public ParameterBindingInformation(Binding bindingType, Definition definitionInfo)
        {
            BindingType = bindingType;
            DefinitionInfo = definitionInfo;
        }
    }
}
