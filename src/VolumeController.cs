/*
 * Ties a UI slider to one or more VolumeReaders: Start collects the readers, loads or seeds their
 * saved levels, and registers SetVolume and FinishVolume as slider message handlers. While
 * dragging, SetVolume changes only the live volume; at drag end FinishVolume saves the level for
 * each reader and reapplies it, so the saved value is written once per drag.
 */
using UnityEngine;
using System.Collections.Generic;

public class VolumeController : MonoBehaviour {

     public List<VolumeReader> VolumeItem;
     public VolumeSliderType volumeType;
     public UIWidgetSlider widgetSlider;

     void Start () 
     {
         if(widgetSlider == null)
         {
             widgetSlider = GetComponent<UIWidgetSlider>();
         }


         // The default enum value adds no global reader, so only readers listed in the inspector
         // are driven.
         if(volumeType != default(VolumeSliderType))
         {
             if(volumeType == VolumeSliderType.Effects)
             {
                 // The Contains check stops the shared global reader from being listed twice when
                 // it was also assigned in the inspector.
                 if(!VolumeItem.Contains(GlobalAudioListener.sfxObject.GetComponent<VolumeReader>()))
                 {
                     VolumeItem.Add(GlobalAudioListener.sfxObject.GetComponent<VolumeReader>());
                 }

             }
             else if(volumeType == VolumeSliderType.Enviroment)
             {
                if(!VolumeItem.Contains(GlobalAudioListener.enviromentObject.GetComponent<VolumeReader>()))
                {
                    VolumeItem.Add(GlobalAudioListener.enviromentObject.GetComponent<VolumeReader>());
                }
             }
             else if(volumeType == VolumeSliderType.Music)
             {
                if(!VolumeItem.Contains(GlobalAudioListener.musicObject.GetComponent<VolumeReader>()))
                {
                    VolumeItem.Add(GlobalAudioListener.musicObject.GetComponent<VolumeReader>());
                }
             }
         }

         for(int i = 0; i < VolumeItem.Count; i++)
         {
             if(VolumeItem[i] == null)
                 continue;

             // A value of -1 means no level is saved; it is then seeded with 0.7, but the slider
             // and reader are not updated this time. With several saved readers, the slider ends
             // at the last one's value.
             if(GameSave.GetFloat(VolumeItem[i].VolumeName,-1) == -1)
             {
                 GameSave.SetFloat(VolumeItem[i].VolumeName, 0.7f);
             }
             else
             {
                 widgetSlider.SetValue(GameSave.GetFloat(VolumeItem[i].VolumeName,0));
                 VolumeItem[i].Read();
             }
         }

         // Method names are passed as strings, so they must match SetVolume and FinishVolume
         // below.
         widgetSlider.messages.Add(new MethodReflects(this, "SetVolume",string.Empty, MethodReflects.ParseType.String));
         widgetSlider.onDragEndMessages.Add(new MethodReflects(this, "FinishVolume",string.Empty, MethodReflects.ParseType.String));
        
     }

     void OnDestroy()
     {
        // Removes these handlers so a destroyed controller no longer gets slider messages.
        MethodReflects.Remove(ref widgetSlider.messages, this);
        MethodReflects.Remove(ref widgetSlider.onDragEndMessages, this);
     }

    public void SetVolume(float volume)
    {
        for(int i = 0; i < VolumeItem.Count; i++)
        {
            if(VolumeItem[i] == null)
                continue;

            VolumeItem[i].AudioSlide(volume);
        }
    }

    public void FinishVolume(float volume)
	{
		for(int i = 0; i < VolumeItem.Count; i++)
		{
            if(VolumeItem[i] == null)
                continue;

			GameSave.SetFloat(VolumeItem[i].VolumeName, volume);
			VolumeItem[i].Read();
		}
	}
}
