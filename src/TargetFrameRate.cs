/*
 * Sets Application.targetFrameRate to 60 once, when the component starts.
 */
using UnityEngine;

public class TargetFrameRate : MonoBehaviour {

   public static int targetFrameRate;
   void Start()
   {
    
        Application.targetFrameRate = 60;
   }
  void Update()
 {
    }

}
