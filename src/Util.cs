/*
 * Static helpers for Unity scenes: a signed horizontal angle, float comparison and interpolation,
 * lookups of objects, children and components, and timestamps kept in PlayerPrefs. The Find-style
 * lookups throw when nothing matches, while the Try variants return null instead. SaveTime and
 * GetPassedTimeSinceLastTime share a key and the en-US format, so elapsed time only means
 * something after a save under that key.
 */
using System.Collections;
using System.Globalization;
using System.Xml.Serialization;
using System;
using UnityEngine;


public static class Util
{
  public static float Angle(Vector3 from, Vector3 to)
  {
    // Vector3.Angle gives 0 to 180 degrees and the sign comes from the cross product's y, so
    // turning clockwise seen from above is positive: from (0,0,1) to (1,0,0) the cross is (0,1,0),
    // giving +90.
    return Vector3.Angle(to, from) * 
      ((Vector3.Cross(from, to).y < 0) ? -1.0f : 1.0f);
  }
  
  public static IEnumerable GetChildren(Transform tr, Type type)
  {
    for (int i = 0; i < tr.childCount; i++)
    {
      var comp = tr.GetChild(i).GetComponent(type);
      // Children without the component are skipped, so the sequence may be empty.
      if (comp != null)
        yield return comp;
    }
  }
  
  // Compute whether two values are approximately equal, to within a tolerable epsilon value
  public static bool Approximately(float a, float b, float epsilon)
  {
    return Mathf.Abs(a - b) < epsilon;
  }

  // Linearly interpolate between a and b by t
  public static float Lerp(float a, float b, float t)
  {
    // t is not clamped, so t = 2 extrapolates past b.
    return (1.0f - t)*a + b*t; 
  }

  // Interpolate between a and b by t with sine easing
  public static float Slerp(float a, float b, float t)
  {
    // Eases out: t = 0.5 maps to sin(π/4) ≈ 0.707, so the result lies about 71% of the way to b.
    float angle = Mathf.Sin(t * Mathf.PI / 2);
    return Mathf.Lerp(a, b, angle);
  }

  public static bool GetActive(Component comp)
  {
    return comp.gameObject.activeInHierarchy;
  }

  public static void SetActive(Component comp, bool active)
  {
    comp.gameObject.SetActive(active);
  }

  public static Component FindChildComponent(Transform tr, string name, Type type)
  {
    // FindChild throws first if the child itself is missing, so this check only covers the
    // component.
    Component comp = FindChild(tr, name).GetComponent(type);
    if (comp == null)
      throw new MissingComponentException("Brakuje komponentu" + type.Name + " w : " + tr.name + "." + name);
    return comp;
  }

  public static Component TryFindChildComponent(Transform tr, string name, Type type)
  {
    tr = tr.FindChild(name);
    return tr == null ? null : tr.GetComponent(type);
  }

  public static Transform FindChild(Transform tr, string name)
  {
    var value = tr.FindChild(name);
    if (value == null)
      throw new MissingComponentException("Brakuje dziecka: " + tr.name + "." + name);
    return value;
  }

  public static GameObject Find(string name)
  {
    var value = GameObject.Find(name);
    if (value == null)
      throw new Exception("Brakuje obiektu: " + name);
    return value;
  }

  public static Component FindComponent(string name, Type type)
  {
    Component comp = Util.Find(name).GetComponent(type);
    if (comp == null)
      throw new MissingComponentException("Brakuje komponentu" + type.Name + " w : " + name);
    return comp;
  }

  public static Component TryFindComponent(string name, Type type)
  {
    var tr = GameObject.Find(name);
    return tr == null ? null : tr.GetComponent(type);
  }

  public static Component FindObjectOfType(Type type)
  {
    var value = UnityEngine.Object.FindObjectOfType(type);
    if (value == null)
      throw new MissingComponentException("Brakuje obiektu o typie " + type.Name);
    return (Component)value;
  }

  public static GameObject FindGameObjectWithTag(string tag)
  {
    var value = GameObject.FindWithTag(tag);
    if (value == null)
      throw new MissingComponentException("Brakuje obiektu o tagu " + tag);
    return value;
  }

  public static TimeSpan GetPassedTimeSinceLastTime(string strTimeID)
  {
    CultureInfo info = new CultureInfo("en-US");
    // With no saved value the default is the current time, so the elapsed time comes out near
    // zero.
    string strSavedTime = PlayerPrefs.GetString(strTimeID, DateTime.Now.ToString(info.DateTimeFormat));
    try
    {
      DateTime cSavedTime = DateTime.Parse(strSavedTime, info);
      return DateTime.Now.Subtract(cSavedTime);
    }
    catch (System.Exception e)
    {
      Debug.LogWarning("Nie udało sie wczytywanie date wyjscia = " + e.Message);
      // A value that does not parse counts as no elapsed time.
      return new TimeSpan(0, 0, 0);
    }
  }

  public static void SaveTime(string strTimeID, DateTime cDate)
  {
    CultureInfo info = new CultureInfo("en-US");
    PlayerPrefs.SetString(strTimeID, cDate.ToString(info.DateTimeFormat));
  }
}
