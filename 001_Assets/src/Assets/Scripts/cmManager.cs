/*
 * Declares a single method for recording an event made of string and integer fields.
 */
using UnityEngine;

public interface cmManagerInterface {
  void addEvent(string _ID, int _class, int _priority, int _type, string _description, string _value);
}
