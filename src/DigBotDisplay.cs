/*
 * Drives one dig bot's animated preview. Setup binds the bot data, or hides the animator when
 * given null. UpdateAnimator shows idle when the bot's bucket is full; otherwise it shows a
 * focused or background dig loop, depending on whether this bot is selected in Panel_Digbots.
 * PlayAnimation skips a repeat of the current state and starts new states at a random normalized
 * time. ShakeTile and OnFinishedDigging give per-hit and per-tile feedback, and only the selected
 * bot plays sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class DigBotDisplay : MonoBehaviour
{
    public Animator _animator;

    public Transform _transform;

    public Transform drillTransform;
    public DigBotData digBot;
    public ParticleSystem tileExplodeParticles;
    public ParticleSystem drillingParticles;
    public ParticleSystem drillParticles;
    public Transform tileRoot;
    public Transform firstTile;
    public Renderer[] cubeRenderers;

    public float drillRotateSpeed = 360;

    int anim_Idle = Animator.StringToHash("Idle");
    int anim_DigFocus = Animator.StringToHash("DigFocus");
    int anim_DigBackground = Animator.StringToHash("DigBackground");

    /// <summary>
    /// Holds the state hash last passed to PlayAnimation, with -1 meaning none. OnEnable resets it
    /// so the next UpdateAnimator always replays a state.
    /// </summary>
    int lastPlayed = -1;

    public void Setup(DigBotData db)
    {
        digBot = db;

        if (db != null)
        {
            UpdateAnimator();
        }
        else
        {
            _animator.gameObject.SetActive(false);
        }
    }

    public void SetMaterials(int index)
    {
        for (int i = 0; i < cubeRenderers.Length; i++)
        {
            // Every cube gets the same medium preview material from the theme at this index into
            // TM.inst.themeItemsV1.
            cubeRenderers[i].material = TM.inst.themeItemsV1[index].theme.previewMaterial_Medium;
        }

        // Both particle systems take their colour from the "_EdgeColour" property of the theme's
        // tough tile material.
        Color diggerDot = TM.inst.themeItemsV1[index].theme.baseTileMaterial_Tough.GetColor("_EdgeColour");
        drillParticles.startColor = diggerDot;
        tileExplodeParticles.startColor = diggerDot;
    }

    void OnEnable()
    {
        lastPlayed = -1;
        UpdateAnimator();
    }

    void UpdateAnimator()
    {
        if (digBot == null)
            return;

        if (!_animator.gameObject.activeSelf)
            _animator.gameObject.SetActive(true);

        if (DBM.inst.IsBucketFull(digBot))
        {
            PlayAnimation(anim_Idle);
            drillingParticles.Stop();
        }
        else
        {
            if (Panel_Digbots.inst.selectedBot == digBot)
            {
                PlayAnimation(anim_DigFocus);
            }
            else
            {
                PlayAnimation(anim_DigBackground);
            }
            drillingParticles.Play();
        }
    }

    void PlayAnimation(int anim)
    {
        if (anim == lastPlayed)
            return;

        lastPlayed = anim;

        // Starting at a random normalized time in 0..1 keeps several displays from animating in
        // step.
        _animator.Play(anim, 0, Random.Range(0f, 1f));
    }

    public void ShakeTile()
    {
        // Existing tweens on the tile are killed first, so the position captured next is its rest
        // position and not a point partway through an earlier shake.
        Go.killAllTweensWithTarget(firstTile);

        Vector3 original = firstTile.localPosition;
        // Sets an absolute jitter of up to ±0.06 on x and y with z = 0, then tweens back to the
        // captured position over 0.1 s.
        firstTile.localPosition = new Vector3(Random.Range(-.06f, .06f), Random.Range(-.06f, .06f), 0); 
        firstTile.localPositionTo(0.1f, original, false);

        drillParticles.Play();

        if (Panel_Digbots.inst.selectedBot == digBot)
            SM.inst.PlaySFX(SFXType.TILE_MEDIUM_DRILL);
    }

    public void OnFinishedDigging()
    {
        tileExplodeParticles.Play();
        // Drops the tile stack one unit below its rest position, then tweens it back to zero over
        // 0.5 s.
        tileRoot.localPosition -= Vector3.up;
        tileRoot.localPositionTo(0.5f, Vector3.zero, false);

        if (Panel_Digbots.inst.selectedBot == digBot)
            SM.inst.PlaySFX(SFXType.TILE_DESTROY_TOUGH);
    }
}
