/*
 * Each frame, shows the time left until endTime as minutes, seconds and hundredths on three
 * labels, measured against ParamWatcher's current UTC time.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;

[Serializable]
public class CommuSel_Timer : MonoBehaviour
{
   public UILabel labMin, labSec, labMSec;
   public DateTime endTime = new DateTime();
   void OnDestroy()
   {
      labMin = null;
      labSec = null;
      labMSec = null;
   }
   void Update()
   {
      TimeSpan ts = endTime - ParamWatcher.GetDateTimeUtcNow();
      // Once endTime has passed, all three labels show zeros instead of negative values.
      if( ts.Ticks< 0 ){
         labMin.text = "00";
         labSec.text = "00";
         labMSec.text = "00";
      }else{
         // Minutes are capped so the label stays two digits: 2h05m gives 125, shown as 99;
         // milliseconds divided by 10 give hundredths, so 470 ms shows 47.
         int min = (int)ts.TotalMinutes;
         if( min > 99 ){
            min = 99;
         }
         labMin.text = string.Format("{0:00}", min);
         labSec.text = string.Format("{0:00}", ts.Seconds);
         labMSec.text = string.Format("{0:00}", ts.Milliseconds/10);
      }
   }
}
