namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.FormulaCalculator
    {
    /// <summary>
    /// Тези елементи описват различни източници на данни за нормативните изчисления,
    /// които може да се изискват от участваща в нормативното изчисление формула.
    /// </summary> 
    public enum NormativeDataItemSource
        {
        /// <summary>
        /// Project = 1; the numbers, not the order of members, identify a source.
        /// </summary>
        Project = 1, // използват се данни от профила
        Element = 2, // ползват се данни от параметър на елемент
        Calculated = 3, // очаква се създаване на функция или използване на такава
        Normative = 4, // използват се данни от нормативната база
        Constant = 5,  // това са константи, например Pi
        Undefined = 0 // няма да се ползва като изчисляема формула
        }
    }
