using System;
using System.Xml.Serialization;
using Microsoft.VisualBasic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses
{
  /// <summary>
  /// Один пункт списка значений сущности. Служит для привязки списков к combobox.
  /// </summary>
  [Serializable]
  public class MyListBoxItem
  {
    private object m_key;
    /// <summary>
    /// Value is never null, because the setter ignores null, so ToString never returns null.
    /// </summary>
    private string m_value;

    /// <summary>
    /// Ключ
    /// </summary>
    public object Key
    {
      get { return m_key; }
      set { m_key = value; }
    }

    /// <summary>
    /// Значение
    /// </summary>
    public string Value
    {
      get { return m_value; }
      set
      {
        if (value != null)
        {
          m_value = value;
        }
      } 
    }

    /// <summary>
    /// Новый экземпляр класса MyListBoxItem
    /// </summary>
    public MyListBoxItem()
    {
      // These are placeholders. In the two-argument constructor a null value keeps the placeholder
      // text, "Display value string".
      m_key = "Key object";
      m_value = "Display value string";
    }

    /// <summary>
    /// Новый экземпляр класса MyListBoxItem
    /// </summary>
    /// <param name="key">Ключ</param>
    /// <param name="value">Значение</param>
    public MyListBoxItem(object key, string value) : this()
    {
      Key = key;
      Value = value;
    }

    /// <summary>
    /// Выводит значение
    /// </summary>
    /// <returns><see cref="Value"/></returns>
    public override string ToString()
    {
      return Value;
    }

    /// <summary>
    /// Сравнение со значением <see cref="Key"/>
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null)
        return null == ((object)this);
      if (Information.IsDBNull(obj))
      {
        return Information.IsDBNull(((object)this));
      }
      // Two items are equal when both keys are null, or when the keys have the same runtime type
      // and Key.Equals holds. A boxed int 1 and a long 1 are therefore not equal.
      if (obj is MyListBoxItem)
      {
        MyListBoxItem temp = (MyListBoxItem)obj;
        if (((temp.Key != null) &
        (Key != null)))
        {
          if ((((object)temp.Key.GetType()) 
            == ((object)Key.GetType())))
            return temp.Key.Equals(Key);
          else
            return false;
        }
        else
          return ((temp.Key == null) & (Key == null));
      }
      else
      {
        return false;
      }
    }
  }
}
