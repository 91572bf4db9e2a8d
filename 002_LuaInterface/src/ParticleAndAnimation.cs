/*
 * Plays every ParticleSystem and legacy Animation on this object and its children, either looping
 * or once. Start uses the single-shot mode, and both modes can also be run from the inspector
 * context menu.
 */
using UnityEngine;

/// <summary>
/// 粒子系统和动画系统兼容脚本
/// <para>游戏物体同时存在粒子系统和动画系统，需要控制播放方式</para>
/// </summary>
public class ParticleAndAnimation : MonoBehaviour
{
    private void Start()
    {
        PlayOnce();
    }

    /// <summary>
    /// 循环播放
    /// </summary>
    [ContextMenu("Play Loop")]
    public void PlayLoop()
    {
        // Passing true also collects components on inactive descendants.
        ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem ps in pss)
        {
            ps.loop = true;
            ps.Play();
        }

        Animation[] ams = GetComponentsInChildren<Animation>(true);
        foreach (Animation am in ams)
        {
            am.wrapMode = WrapMode.Loop;
            am.Play();
        }
    }

    /// <summary>
    /// 单次播放
    /// </summary>
    [ContextMenu("Play Once")]
    public void PlayOnce()
    {
        ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem ps in pss)
        {
            // Looping is switched off before Play, so each system runs one cycle.
            ps.loop = false;
            ps.Play();
        }

        Animation[] ams = GetComponentsInChildren<Animation>(true);
        foreach (Animation am in ams)
        {
            // With WrapMode.Once each clip stops at its end instead of repeating.
            am.wrapMode = WrapMode.Once;
            am.Play();
        }
    }
}
