/*
 * Switches between windows by index: PickLoadWindow records a request and the next Update hides
 * the current window and shows the requested one.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadWindow : MonoBehaviour
{
    [SerializeField] List<GameObject> Windows = new List<GameObject>();

    int currentIndexMenu;
    int JumpIndexMenu;
    int previousIndexMenu;
    void Update()
    {
         if (currentIndexMenu != JumpIndexMenu)
        {
            int MaxIndex = Windows.Count - 1;
            previousIndexMenu = currentIndexMenu;

            // With three windows, a request for 5 is logged and dropped by resetting it to the
            // current index.
            if (JumpIndexMenu > MaxIndex)
            {
                Debug.Log("index Windows out of range");
                JumpIndexMenu = currentIndexMenu;
            }
            else
            {
                currentIndexMenu = JumpIndexMenu;
                Windows[previousIndexMenu].SetActive(false);
                Windows[currentIndexMenu].SetActive(true);
            }

        }
        
    }
 
     public void PickLoadWindow(int index)
    {
        JumpIndexMenu = index;
    }
}
