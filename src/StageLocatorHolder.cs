/*
 * Holds one stage's locator objects and its shadow objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageLocatorHolder : MonoBehaviour
{
    public List<GameObject> locatorList;

    public List<GameObject> shadowList;
}
