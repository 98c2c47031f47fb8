/*
 * As soon as this object awakes, asks the scene loader's shared instance to go to the training
 * select screen.
 */
using UnityEngine;
using Boomlagoon.JSON;
using p = ParamWatcher;
public class TrainingSelCtrl : MonoBehaviour {
   void Awake(){
      SceneLoader.s_inst.GoTrainingSelect();
   }
}
