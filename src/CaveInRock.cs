/*
 * Falling rock that, once Initialise has run, slides straight down and destroys what its trigger
 * touches. Initialise warns the tiles in its column (three columns when wide) through a downward
 * raycast, records the start height, picks who gets credit for kills, and parents the dust
 * particles to the meshes; Update does nothing until then. The rock removes itself after falling
 * 30 units, and a static list tracks every enabled rock.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaveInRock : PooledObject {

    /// <summary>
    /// Enabled rocks, kept free of duplicates by OnEnable and OnDisable.
    /// </summary>
    public static List<CaveInRock> activeRocks = new List<CaveInRock>();
    public Transform _transform;
    public float moveSpeed = 5f;
    float startY;
    /// <summary>
    /// Shared buffer for the column raycast; at most 256 hits are reported.
    /// </summary>
    RaycastHit[] hits = new RaycastHit[256];
    public LayerMask tileMask;
    Tile workerTile;

    public Transform[] meshes;
    public bool isWide;
    bool initialised;

    public ParticleSystem[] particles;
    public Transform[] particlesT;

    Digger credit;

    public void Initialise()
    {
        startY = _transform.position.y;
        float x = _transform.position.x;
        NotifyTiles(x);
        if(isWide)
        {
            NotifyTiles(x - 1);
            NotifyTiles(x + 1);
        }

        // Credit is reset on every Initialise so a reused rock does not keep the credit from its
        // last use; it is the primary player only when the active card bonus grants cave-in
        // credit.
        credit = null;
        AttatchParticles(true);
        if (CardM.inst.currentCardBonusInfo != null && CardM.inst.currentCardBonusInfo.playerGetsCaveInCredit)
            credit = Digger_Player.PrimaryPlayer;

        for(int i = 0; i < meshes.Length; i++)
            meshes[i].localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);

        initialised = true;
    }

    void OnEnable()
    {
        if (activeRocks.Contains(this) == false)
            activeRocks.Add(this);
    }

    void OnDisable()
    {
        if (activeRocks.Contains(this) == true)
            activeRocks.Remove(this);
    }

    void AttatchParticles(bool attatch)
    {
        if (attatch)
        {
            // Each particle transform goes under the mesh of the same index, so meshes must be at
            // least as long as particlesT.
            for (int i = 0; i < particlesT.Length; i++)
            {
                particlesT[i].SetParent(meshes[i], false);
                particlesT[i].localPosition = new Vector3(0, 1.26f, 0);
                particlesT[i].localScale = Vector3.one;
                ShowParticles(true);
            }
        }
        else
        {
            for (int i = 0; i < particlesT.Length; i++)
            {
                particlesT[i].SetParent(null, true);
                ShowParticles(false);
            }
        }
    }

    void ShowParticles(bool show)
    {
        for (int i = 0; i < particles.Length; i++)
        {
            if(show)
                particles[i].Play();
            else
                particles[i].Stop();
        }
    }

    void NotifyTiles(float x)
    {
        // Casts 30 units down from the rock's height at column x, the same distance the rock falls
        // before Update removes it.
        int hitCount = Physics.RaycastNonAlloc(new Vector3(x, _transform.position.y, _transform.position.z), -Vector3.up, hits, 30, tileMask);
        for (int i = 0; i < hitCount; i++)
        {
            if (hits[i].collider != null)
            {
                workerTile = hits[i].collider.GetComponent<Tile>();
                if (workerTile != null)
                {
                    workerTile.OnAboutToBeKilledByCaveIn(this);
                }
            }
        }
    }

    void Update()
    {
        if (initialised == false)
            return;

        _transform.Translate(-Vector3.up * moveSpeed * GameTime.deltaTime);

        // Example: a rock starting at y 10 is removed once it is below y -20.
        if (_transform.position.y < (startY - 30))
        {
            // The particles are unparented with their world position kept before the rock goes
            // away; this check needs at least one entry in particlesT.
            if(particlesT[0].parent != null)
                AttatchParticles(false);
            DestroyObject();
        }
    }

    Digger digger;
    Tile tile;
    BackgroundTile bg;

    void OnTriggerEnter(Collider other)
    {
        // Diggers are checked first, on the collider or its direct parent, and a killed digger
        // ends the handling for that contact; then non-invincible tiles, then background tiles.
        digger = other.GetComponent<Digger>();
        if(digger == null && other.transform.parent != null)
            digger = other.transform.parent.GetComponent<Digger>();
        if (digger != null)
        {
            digger.Kill(credit, null, KillReason.CaveIn);
            return;
        }

        tile = other.GetComponent<Tile>();
        if (tile != null && tile.isInvincible == false)
        {
            tile.DestroyTile(credit,KillReason.CaveIn);
            return;
        }

        bg = other.GetComponent<BackgroundTile>();
        if(bg != null)
        {
            bg.SetState(false);
            return;
        }
    }
}
