using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Calculate.Heating
{
    /// <summary>
    /// Pairs a family symbol with its power and length. ToString reads symbol.Id, so symbol must
    /// not be null.
    /// </summary>
    public class RadiatorSymbolInfo
    {
        public FamilySymbol symbol;
        public double Power;
        public double Length;

        public RadiatorSymbolInfo(FamilySymbol symbol, double Power, double Length)
        {
            this.symbol = symbol;
            this.Power = Power;
            this.Length = Length;
        }

        /// <summary>
        /// Pairs the symbol with its width; the power is the type's rated "Power".
        /// </summary>
        public RadiatorSymbolInfo(FamilySymbol symbol, double Width)
            : this(symbol, Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable(symbol, RadiatorParameters.Power_ParameterName), Width)
        {
        }

        /// <summary>
        /// The type's width along the wall, the same value as Length.
        /// </summary>
        public double Width
        {
            get { return Length; }
        }
        
        public override string ToString()
        {
            return "symbolId=" + symbol.Id + ";Power=" + Power + ";Length=" + Length;
        }
    }
}
