using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// The barrier is on while any linked rune is active. forceOn and forceOff freeze it, and generator
/// connections are then ignored.
/// </summary>
public class LightBarrier : LightHazard {
  public Light barrierLight;
  public List<RuneScript> runes = new List<RuneScript>();
  public bool startOn = true;
  private MeshRenderer meshRenderer;
  private BoxCollider boxCollider;
  public bool forceOn;
  public bool forceOff;

  public bool mainBarrier_2_3;
  // Use this for initialization
  public override void Awake () {
    base.Awake();
    if (barrierLight == null) {
      barrierLight = this.GetComponentInChildren<Light>();
    }
    meshRenderer = GetComponent<MeshRenderer>();
    boxCollider = GetComponent<BoxCollider>();

    if (runes == null) {
      runes = new List<RuneScript>();
    }
  }
  
  public override void Start () {
    base.Start();
    // ForceOff sets forceOff and only ForceOn clears it, so a barrier that starts off ignores
    // every later connection.
    if (startOn == false) {
      ForceOff();
    }
  }

  public override void TriggerReset() {
    base.TriggerReset();
    // Reapplies the forced state after the base reset.
    if (forceOn) {
      ForceOn();
    }
    else if (forceOff) {
      ForceOff();
    }
  }

  /// <summary>
  /// Reading renderer.material makes a per-object material copy, which is not freed with the object
  /// unless it is destroyed here.
  /// </summary>
  private void OnDestroy()
  {
    DestroyImmediate(meshRenderer.material);
  }

  /// <summary>
  /// A generator whose runeId matches no rune, and that finds no unconfigured (-1) rune, changes
  /// nothing.
  /// </summary>
  protected override void Connection(LightGenerator g)
  {
    if (forceOn || forceOff) return;
    bool available = false;

    // Comprobamos si la runa está en la lista de runas configuradas, si es así activámos ésta.
    bool foundRune = false;
    foreach (RuneScript rune in runes) {
      if (rune.runeId == g.runeId) {
        foundRune = true;
        rune.Activate(true);
        available = true;
        break;
      }
    }
    
    // Si no encuentra la runa significa que puede ser un prefab o que hay odd man out.
    // Revisamos la lista de runas por runas pendientes de configuración y le asignamos el valor
    if (foundRune == false) {
      foreach (RuneScript rune in runes) {
        if (rune.runeId == -1) {
          rune.SetRuneNum(g.runeId);
          rune.Activate(true);
          available = true;
          break;
        }
      }
    }

    // Si no ha sido posible conectar una runa nueva, retornamos.
    if(available == false) {
      return;
    }

    // Only an off barrier is turned on, so the fade and the loop sound are not restarted.
    if (isActive == false)
    {
      TurnOn();
    }
  }
  public void TurnOn() {
    if (forceOff) {
      return;
    }

    isActive = true;
    // Fades in over 3 seconds, while the collider and light switch on at once.
    meshRenderer.material.DOFade(1f, 3f);
    boxCollider.enabled = true;
    barrierLight.enabled = true;
    barrierLight.GetComponent<PointLightScript>().TurnOn(3f);
    MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/LightBarrier/Loop", this.gameObject);
  }

  protected override void Disconnection(LightGenerator g)
  {
    if (forceOn || forceOff) return;
      Debug.Log("Disconnected " + g.name + " from " + gameObject.name);

    // Desconectamos la señal, buscamos la señal si la tenemos la informamos por si es necesaria.
    bool alreadyDone = false;

    bool foundRune = false;
    foreach (RuneScript rune in runes) {
      if (rune.runeId == g.runeId) {
        foundRune = true;
        rune.Activate(false);
        alreadyDone = true;
        break;
      }
    }

    // Si no encuentra la runa significa que puede ser un prefab o que hay odd man out.
    // Revisamos la lista de runas por runas pendientes de configuración y le asignamos el valor
    if (foundRune == false) {
      foreach (RuneScript rune in runes) {
        if (rune.runeId == -1) {
          rune.SetRuneNum(g.runeId);
          rune.Activate(false);
          alreadyDone = true;
          break;
        }
      }
    }

    if (alreadyDone == false) {
      return;
    }

    int _numRunasActive = 0;
    foreach(RuneScript _rune in runes) {
      if(_rune.isActive) {
        _numRunasActive++;
      }
    }

    // On the main barrier, each remaining count from 3 down to 0 plays its own comment, but only
    // while the barrier is still on.
    if(mainBarrier_2_3 && isActive) {
      if(_numRunasActive == 3) {
        MonoSingleton<GameManager>.instance.LaunchDialogID("23/06", SubtitleScript.subPriority.YAMIKO_COMMENT);
      } else if(_numRunasActive == 2)
        MonoSingleton<GameManager>.instance.LaunchDialogID("23/07", SubtitleScript.subPriority.YAMIKO_COMMENT);
      else if(_numRunasActive == 1)
        MonoSingleton<GameManager>.instance.LaunchDialogID("23/08", SubtitleScript.subPriority.YAMIKO_COMMENT);
      if(_numRunasActive == 0)
        MonoSingleton<GameManager>.instance.LaunchDialogID("23/09", SubtitleScript.subPriority.YAMIKO_COMMENT);
    }
    // Turns off only once no rune is active.
    if(isActive && _numRunasActive == 0) {
      TurnOff();
    }
  }
  private void TurnOff() {
    if (forceOn) {
      return;
    }
    isActive = false;
    meshRenderer.material.DOFade(0f, 3f);
    boxCollider.enabled = false;
    barrierLight.GetComponent<PointLightScript>().TurnOff(3f);
    MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/LightBarrier/Loop", AudioManager.EventAction.Stop, this.gameObject);
    MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/LightBarrier/Close", this.gameObject);
    // Only the master client raises the noise, radius 15, so it is raised once rather than on
    // every client.
    if (PhotonNetwork.isMasterClient) {
      MonoSingleton<aiBlackboard>.instance.Noise(meshRenderer.bounds.center, 15f);
    }

    MonoSingleton<ObjectiveManager>.instance.ClearTarget(this.transform);
  }

  public void ForceOn() {
    forceOff = false;
    forceOn = true;
    isActive = true;
    // Sets alpha directly with no fade, so the forced state shows at once.
    Color c = meshRenderer.material.color;
    c.a = 1f;
    meshRenderer.material.color = c;
    boxCollider.enabled = true;
    barrierLight.enabled = true;
    barrierLight.GetComponent<PointLightScript>().TurnOn(1f, true);
  }
  public void ForceOff() {
    forceOff = true;
    forceOn = false;
    isActive = false;
    Color c = meshRenderer.material.color;
    c.a = 0f;
    meshRenderer.material.color = c;
    boxCollider.enabled = false;
    barrierLight.enabled = false;
    barrierLight.GetComponent<PointLightScript>().TurnOff(0f, true);
  }
}
