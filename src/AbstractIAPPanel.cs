/*
 * Base shop panel; subclasses implement setValues to fill their widgets.
 */
using UnityEngine;

public abstract class AbstractIAPPanel : MonoBehaviour {

    abstract public void setValues();
}
