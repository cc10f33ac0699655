/*
 * Base for menus that open and close and track whether they are open.
 */
using UnityEngine;

public abstract class AbstractMenu : MonoBehaviour
{
 [HideInInspector]
 public bool isOpen;

 public abstract void open();
 
 public abstract void close();
}
