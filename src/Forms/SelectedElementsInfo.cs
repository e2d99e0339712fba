/*
 * Holds data about one element: its ElementId, insertion point and host element, plus optional
 * facing and hand orientation vectors and a rotation. Every value is a plain get/set field with no
 * validation.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Forms {
  public class SelectedElementsInfo {
    ElementId _id;
    XYZ _insertionPoint;
    Element _host;
    XYZ _facingOrientation;
    XYZ _handOrientation;
    double _rotation;

    public XYZ HandOrientation {
      get { return _handOrientation; }
      set { _handOrientation = value; }
    }
    public XYZ FacingOrientation {
      get { return _facingOrientation; }
      set { _facingOrientation = value; }
    }
    public double Rotation {
      get { return _rotation; }
      set { _rotation = value; }
    }
    public Element Host {
      get { return _host; }
      set { _host = value; }
    }
    /// <summary>
    /// This constructor leaves both orientations null and Rotation at 0, so code reading them must
    /// not assume they were set.
    /// </summary>
    public SelectedElementsInfo(ElementId id, XYZ insertionPoint, Element host) {
      _id = id;
      _insertionPoint = insertionPoint;
      _host = host;
    }
    public SelectedElementsInfo(ElementId id, XYZ insertionPoint, Element host, XYZ facing, double rotation, XYZ handOrientation) {
      _id = id;
      _insertionPoint = insertionPoint;
      _host = host;
      _facingOrientation = facing;
      _rotation = rotation;
      _handOrientation = handOrientation;
    }
    public XYZ InsertionPoint {
      get { return _insertionPoint; }
      set { _insertionPoint = value; }
    }
    public ElementId Id {
      get { return _id; }
      set { _id = value; }
    }
  }
}
