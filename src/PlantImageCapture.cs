/*
 * Component with empty Start and Update; it does nothing at runtime.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

using Random = UnityEngine.Random;

public class PlantImageCapture : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
      
    }
}
