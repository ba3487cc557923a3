/*
 * Builds, links and removes one block of the level. LoadChunk spawns the root tile data plus one
 * randomly chosen addition set, then fills the bounds with background tiles; FloodFillTiles then
 * links each tile to its matching neighbours, from baked neighbour indices for root tiles and from
 * raycasts elsewhere and across the top edge, and refreshes their visuals. CleanupChunk later
 * destroys the background tiles, the tiles this chunk still owns, and the chunk itself. A chunk
 * can be mirrored on either axis, so top, bottom and neighbour directions go through the rotation
 * type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Chunk : PooledObject
{
    /// <summary>
    /// Mirror applied to the chunk; it decides which bound is the top and how baked neighbour
    /// directions are remapped.
    /// </summary>
    public enum ChunkRotationType
    {
        Normal = 0,
        FlipY = 1,
        FlipX = 2,
        FlipX_FlipY = 3
    }

    public Transform _root;
    public Bounds chunkBounds;
    public ChunkDataSet rootChunk = new ChunkDataSet();
    public List<ChunkDataSet> chunkAdditions = new List<ChunkDataSet>();
    public bool isStartChunk;
    public bool isTutorialChunk;
    public int chunkOrder;
    public bool shouldDither;

    /// <summary>
    /// Tiles spawned by this chunk in spawn order, root data first and then the addition, so index
    /// i matches rootChunk.tileData[i] while no root tile was skipped.
    /// </summary>
    public List<Tile> spawnedTiles = new List<Tile>();
    List<BackgroundTile> backgroundTiles = new List<BackgroundTile>();

    /// <summary>
    /// Tiles asked to fix their neighbours at the end of FloodFillTiles, for the easy, tough and
    /// kill types only.
    /// </summary>
    public List<Tile> clearedTiles = new List<Tile>();

    public float[] avoidYs;

    Tile workerTile;
    /// <summary>
    /// Set by SpawnTiles when a root tile is not spawned; FloodFillTiles then ignores the baked
    /// neighbour indices.
    /// </summary>
    bool rootTileSkipped;

    /// <summary>
    /// Eight neighbour offsets clockwise from up-left, so the opposite of direction t is t+4 or
    /// t-4. The z of -1 places the raycast origin in front of the tile plane.
    /// </summary>
    public static Vector3[] neighborDirections = new Vector3[]
    {
        new Vector3(-1, 1,-1),
        new Vector3(0, 1,-1),
        new Vector3(1, 1,-1),
        new Vector3(1, 0,-1),
        new Vector3(1, -1,-1),
        new Vector3(0, -1,-1),
        new Vector3(-1, -1,-1),
        new Vector3(-1, 0,-1)
    };
    public ChunkRotationType currentRotationType;

    /// <summary>
    /// Tiles, possibly in other chunks, that received a reverse link during this chunk's flood fill
    /// and need a visual refresh; emptied at the end of each fill.
    /// </summary>
    public List<Tile> tileJoins = new List<Tile>();


    /// <summary>
    /// Null here; the tutorial subclass returns itself, and a non-null value makes loading and
    /// linking skip the every-tenth-item frame yields.
    /// </summary>
    public virtual Chunk_FirstPlayTutorial FirstPlayTutorialAccessor
    {
        get { return null; }
    }

    public virtual Chunk_BombTutorial BombTutorialAccessor
    {
        get { return null; }
    }

    public IEnumerator LoadChunk()
    {
        if (chunkAdditions.Count > 0)
        {
            // In practice mode the second chunk (order 1) always uses the first addition set.
            int additionIndex = UnityEngine.Random.Range(0, chunkAdditions.Count);
            if (LM.inst.practiceMode && chunkOrder == 1)
                additionIndex = 0;

            // Root data is passed first so the root tiles take the first indices of spawnedTiles.
            yield return StartCoroutine(SpawnTiles(rootChunk, chunkAdditions[additionIndex]));
        }
        else
        {
            yield return StartCoroutine(SpawnTiles(rootChunk));
        }

        BackgroundTile bg;
        int spawn = 0;

        float ySize = chunkBounds.size.y;
        // One background cell per unit of the bounds, centred half a unit in from the top and left
        // edges. Example: bounds 10 by 20 give 200 cells, less any cut out below.
        for (int y = 0; y < ySize; y++)
        {
            float yPos = GetTopOfChunk().y - 0.5f - y;
            float xSize = chunkBounds.size.x;
            for (int x = 0; x < xSize; x++)
            {
                float xPos = chunkBounds.min.x + 0.5f + x;

                bool ok = true;
                // The first chunk leaves out the cells above y 0 whose x lies between -1 and 1.
                if (chunkOrder == 0 && yPos > 0 && xPos >= -1 && xPos <= 1)
                    ok = false;

                if (ok)
                {

                    bg = LM.inst.InstantiatePooledObject(LM.inst.backgroundTilePrefab, new Vector3(xPos, yPos, 0.4f), Quaternion.identity) as BackgroundTile;
                    backgroundTiles.Add(bg);

                    spawn++;
                    // Yields every tenth cell so loading spreads over frames, except in the
                    // first-play tutorial where everything is placed at once.
                    if (FirstPlayTutorialAccessor == null)
                    {
                        if ((spawn % 10) == 0)
                            yield return null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reapplies the current theme to all background tiles and to easy and tough destructible
    /// tiles; other tile types keep their look.
    /// </summary>
    public void UpdateTheme()
    {
        for (int i = 0; i < backgroundTiles.Count; i++)
        {
            backgroundTiles[i].SetTheme();
        }

        for (int i = 0; i < spawnedTiles.Count; i++)
        {
            if (spawnedTiles[i].tileType == TileType.DestructibleEasy || spawnedTiles[i].tileType == TileType.DestructibleTough)
            {
                spawnedTiles[i].currentThemeIndex = TM.inst.currentIndex;
                ((Tile_Destructible)spawnedTiles[i]).ChangeThemeMesh();
            }
        }
    }

    /// <summary>
    /// Spawns each data set in order, counting spawns across all sets for the every-tenth-tile
    /// yield.
    /// </summary>
    IEnumerator SpawnTiles(params ChunkDataSet[] data)
    {
        workerTile = null;
        rootTileSkipped = false;

        TileType tType = TileType.DestructibleMedium;

        int dataLength = data.Length;
        int spawn = 0;
        bool allowBombs = true;
        // In practice mode bombs are left out of the first three chunks (orders 0 to 2).
        if (LM.inst.practiceMode && chunkOrder <= 2)
            allowBombs = false;

        for (int i = 0; i < dataLength; i++)
        {
            int length = data[i].tileData.Length;
            for (int t = 0; t < length; t++)
            {
                tType = data[i].tileData[t].type;
                Vector3 point = (_root.TransformPoint(data[i].tileData[t].pos));

                // Card swaps run before the jewel mapping, so a swap to JewelRed still gets a
                // depth-based jewel.
                if (CardM.inst.currentCardBonusInfo != null)
                    tType = CardM.inst.currentCardBonusInfo.ProcessTileSwap(tType);

                // Every red jewel entry becomes the jewel for its depth, measured down from the
                // level's depth reference point.
                if (tType == TileType.JewelRed)
                    tType = GetJewelType(LM.inst.DepthCalculationPoint.y - point.y);

                bool spawnOk = true;
                if (tType == TileType.DestructibleExplode && allowBombs == false)
                    spawnOk = false;

				if (spawnOk) {
					workerTile = LM.inst.SpawnTile(tType, point, this);
					workerTile.currentChunk = this;
					this.spawnedTiles.Add(workerTile);
					spawn++;
					if (FirstPlayTutorialAccessor == null && spawn % 10 == 0) {
						yield return null;
					}
				}
				else if (i == 0)
					rootTileSkipped = true;
            }
        }
    }

    /// <summary>
    /// Depth bands: one colour up to 50, 100, 150 and 200, and a random choice of two in the 10
    /// units after each. Range(0, 100) &gt; 50 holds for 49 of 100 values, so depth 55 gives orange
    /// 49% and purple 51% of the time. From 210 down it is always pink.
    /// </summary>
    TileType GetJewelType(float depth)
    {
        if (depth < 50)
            return TileType.JewelRed;
        else if (depth < 60)
            return (UnityEngine.Random.Range(0, 100) > 50 ? TileType.JewelOrange : TileType.JewelPurple);
        else if (depth < 100)
            return TileType.JewelGreen;
        else if (depth < 110)
            return (UnityEngine.Random.Range(0, 100) > 50 ? TileType.JewelPurple : TileType.JewelLightBlue);
        else if (depth < 150)
            return TileType.JewelYellow;
        else if (depth < 160)
            return (UnityEngine.Random.Range(0, 100) > 50 ? TileType.JewelLightBlue : TileType.JewelPink);
        else if (depth < 200)
            return TileType.JewelBlue;
        else if (depth < 210)
            return (UnityEngine.Random.Range(0, 100) > 50 ? TileType.JewelPink : TileType.JewelWhite);
        return TileType.JewelPink;
    }

    /// <summary>
    /// Links each easy, tough, kill and visible-invincible tile to same-type neighbours in the
    /// eight directions and refreshes its visual. Root tiles read baked indices; other tiles,
    /// visible-invincible tiles and upward links from the top row use raycasts, and a raycast link
    /// is written back onto the tile it hits, which is then queued in tileJoins.
    /// </summary>
    public IEnumerator FloodFillTiles()
    {
        // The tutorial chunk waits two frames before linking.
        if (FirstPlayTutorialAccessor != null)
        {
            yield return null;
            yield return null;
        }

        tileJoins.Clear();

        Vector3 top = GetTopOfChunk();
        float topOfChunk = top.y;

        int spawnedTilesCount = spawnedTiles.Count;
        Tile hitTile = null;
        bool hit = false;
        int neighborLength = Chunk.neighborDirections.Length;

        int savedCount = 0;
        int raycastCount = 0;
        // A root tile left unspawned shifts the spawned tiles against the root data: look every neighbour up by raycast then
        int rootDataLength = rootTileSkipped ? 0 : rootChunk.tileData.Length;

        for (int i = 0; i < spawnedTilesCount; i++)
        {
            Tile t1 = spawnedTiles[i];
            Tile n1 = null;

            if(t1.tileType == TileType.DestructibleEasy || t1.tileType == TileType.DestructibleTough || t1.tileType == TileType.DestructibleKill || t1.tileType == TileType.InvincibleVisible)
            {
                for (int t = 0; t < neighborLength; t++)
                {
                    #region Look up chunk data for neighbor

                    bool skipThis = false;

                    // Baked lookup, for root tiles only, with the direction remapped for the
                    // chunk's mirror. A baked neighbour is dropped unless it has the same type, is
                    // active and shares the material.
                    if (i < rootDataLength && t1.tileType != TileType.InvincibleVisible)
                    {
                        int mainTileNeighbourIndex = GetIndexOfNeighbour(i, t, currentRotationType);
                        // -1 in the baked data means no neighbour in that direction.
                        if (mainTileNeighbourIndex != -1)
                        {
                            n1 = spawnedTiles[mainTileNeighbourIndex];
                            t1.neighbours[t] = n1;
                            if (n1.tileType != t1.tileType || n1.gameObject.activeInHierarchy == false || n1._renderer.sharedMaterial != t1._renderer.sharedMaterial)
                            {
                                t1.neighbours[t] = null;
                            }
                        }

                        if (t1.neighbours[t] != null)
                            savedCount++;

                        skipThis = true;
                    }

                    #endregion Look up chunk data for neighbour

                    // Root tiles skip the raycast unless they sit in the top row and the direction
                    // is one of the three upward ones, which can reach a tile in the chunk above.
                    if (skipThis)
                        if (!(t1._transform.position.y > topOfChunk - 1 && t < 3) && i < rootDataLength)
                            continue;

                    hit = false;

                    // In the first chunk or a tutorial chunk only the four straight directions are
                    // tested; elsewhere only straight up and down (1 and 5).
                    if (t1.tileType == TileType.InvincibleVisible)
                    {
                        //vis invincible tiles only check certain ones, but in every direction so they propagate...
                        if (isTutorialChunk || chunkOrder == 0)
                        {
                            switch (t)
                            {
                                case 0:
                                case 2:
                                case 4:
                                case 6:
                                    continue;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (t)
                            {
                                case 1:
                                case 5:
                                    break;
                                default:
                                    continue;
                            }
                        }
                    }

                    raycastCount++;

                    RaycastHit rayHit;
                    // Casts from one unit in front of the neighbouring cell toward the tile plane,
                    // ignoring triggers. A hit counts only if it is a tile of the same type, theme
                    // index and material.
                    if (Physics.Raycast(t1._transform.position + neighborDirections[t], Vector3.forward, out rayHit, 1f, LM.inst.emptySpaceMask, QueryTriggerInteraction.Ignore))
                    {
                        hitTile = rayHit.collider.GetComponent<Tile>();
                        if (hitTile != null && hitTile.tileType == t1.tileType && hitTile.currentThemeIndex == t1.currentThemeIndex && hitTile._renderer.sharedMaterial == t1._renderer.sharedMaterial)
                        {
                            spawnedTiles[i].neighbours[t] = hitTile;

                            // A neighbour above the chunk top gets the reverse link at t+4 and is
                            // queued for a refresh.
                            if (hitTile._transform.position.y > topOfChunk)
                            {
                                hitTile.neighbours[t + 4] = t1;
                                if (tileJoins.Contains(hitTile) == false)
                                    tileJoins.Add(hitTile);
                            }
                            else if (i >= rootDataLength)
                            {
                                if (t < 4)
                                    hitTile.neighbours[t + 4] = t1;
                                else hitTile.neighbours[t - 4] = t1;

                                if (tileJoins.Contains(hitTile) == false)
                                    tileJoins.Add(hitTile);
                            }

                            hit = true;
                        }
                    }

                    if (hit == false)
                        t1.neighbours[t] = null;
                }
            }

            // Yields after a tile whenever the raycast count is a multiple of ten, zero included,
            // except in the first-play tutorial.
            if (FirstPlayTutorialAccessor == null)
            {
                if (raycastCount % 10 == 0)
                    yield return null;
            }

            t1.UpdateNeighborVisual();
        }

        // Refreshes the tiles that got reverse links, then the cleared tiles repair their own
        // neighbours.
        for (int i = 0; i < tileJoins.Count; i++)
        {
            if (tileJoins[i] != null)
                tileJoins[i].UpdateNeighborVisual();
        }
        tileJoins.Clear();

        for (int i = 0; i < clearedTiles.Count; i++)
        {
            if (clearedTiles[i].tileType == TileType.DestructibleEasy || clearedTiles[i].tileType == TileType.DestructibleTough || clearedTiles[i].tileType == TileType.DestructibleKill)
                clearedTiles[i].FixNeighbours();
        }

        yield return null;
    }

    /// <summary>
    /// Destroys background tiles, then tiles still owned by this chunk (tiles now assigned to
    /// another chunk stay), then the chunk itself. Background removal yields every 50 when fast and
    /// every 10 otherwise; tiles yield every 10 on the same running count.
    /// </summary>
    public IEnumerator CleanupChunk(bool fast)
    {
        int count = 0;

        //background tiles
        for (int i = 0; i < backgroundTiles.Count; i++)
        {
            if (backgroundTiles[i] != null && backgroundTiles[i].gameObject.activeSelf)
            {
                backgroundTiles[i].DestroyObject();
                count++;
                if ((count % ((fast) ? 50 : 10)) == 0)
                    yield return null;
            }
        }
        backgroundTiles.Clear();

        //normal tiles
        for (int i = 0; i < spawnedTiles.Count; i++)
        {
            if (spawnedTiles[i] != null && spawnedTiles[i].gameObject.activeSelf)
            {
                if (spawnedTiles[i].currentChunk == this)
                {
                    spawnedTiles[i].DestroyObject();
                    count++;
                    if ((count % 10) == 0)
                        yield return null;
                }
            }
        }
        spawnedTiles.Clear();

        DestroyObject();
    }

    /// <summary>
    /// Under FlipY or FlipX_FlipY the local top edge ends up at the bottom, so the sign of the half
    /// height is swapped; GetTopOfChunk does the reverse.
    /// </summary>
    public Vector3 GetBottomOfChunk()
    {
        if (currentRotationType == ChunkRotationType.FlipY || currentRotationType == ChunkRotationType.FlipX_FlipY)
            return _root.TransformPoint(chunkBounds.center + new Vector3(0, chunkBounds.size.y * 0.5f, 0));
        else return _root.TransformPoint(chunkBounds.center - new Vector3(0, chunkBounds.size.y * 0.5f, 0));
    }

    public Vector3 GetTopOfChunk()
    {
        if (currentRotationType == ChunkRotationType.FlipY || currentRotationType == ChunkRotationType.FlipX_FlipY)
            return _root.TransformPoint(chunkBounds.center - new Vector3(0, chunkBounds.size.y * 0.5f, 0));
        else return _root.TransformPoint(chunkBounds.center + new Vector3(0, chunkBounds.size.y * 0.5f, 0));
    }

    public Vector3 GetCentreOfChunk()
    {
        return _root.TransformPoint(chunkBounds.center);
    }

    /// <summary>
    /// X is clamped to the root position plus or minus the half width, y to half a unit inside the
    /// top and bottom edges.
    /// </summary>
    public Vector3 ClampPositionInsideChunkBounds(Vector3 point)
    {
        point.x = Mathf.Clamp(point.x, _root.position.x - chunkBounds.extents.x, _root.position.x + chunkBounds.extents.x);
        point.y = Mathf.Clamp(point.y, GetBottomOfChunk().y + 0.5f, GetTopOfChunk().y - 0.5f);

        return point;
    }

    /// <summary>
    /// Maps the direction to its slot in the stored unmirrored layout, then reads the baked index;
    /// tileIndex must be a root data index. Example: in a FlipY chunk, direction 0 (up-left) reads
    /// stored slot 6 (down-left).
    /// </summary>
    public int GetIndexOfNeighbour(int tileIndex, int index, ChunkRotationType rotType)
    {
        return rootChunk.tileData[tileIndex].neighbourIndices[TransposeIndex(index, rotType)];
    }

    /// <summary>
    /// FlipY swaps the upper and lower rows (0-6, 1-5, 2-4), FlipX swaps left and right (0-2, 3-7,
    /// 4-6), and both together map each direction to its opposite (i+4 mod 8). Any other value is
    /// returned unchanged.
    /// </summary>
    int TransposeIndex(int index, ChunkRotationType rotType)
    {
        switch (rotType)
        {
            case ChunkRotationType.Normal:
                return index;
            case ChunkRotationType.FlipY:
                switch (index)
                {
                    case 0: return 6;
                    case 1: return 5;
                    case 2: return 4;
                    case 3: return 3;
                    case 4: return 2;
                    case 5: return 1;
                    case 6: return 0;
                    case 7: return 7;
                }
                break;
            case ChunkRotationType.FlipX:
                switch (index)
                {
                    case 0: return 2;
                    case 1: return 1;
                    case 2: return 0;
                    case 3: return 7;
                    case 4: return 6;
                    case 5: return 5;
                    case 6: return 4;
                    case 7: return 3;
                }
                break;
            case ChunkRotationType.FlipX_FlipY:
                switch (index)
                {
                    case 0: return 4;
                    case 1: return 5;
                    case 2: return 6;
                    case 3: return 7;
                    case 4: return 0;
                    case 5: return 1;
                    case 6: return 2;
                    case 7: return 3;
                }
                break;
        }
        return index;
    }
}

[Serializable]
public class ChunkDataSet
{
    /// <summary>
    /// Starts empty, so an unfilled set spawns no tiles.
    /// </summary>
    public ChunkTileData[] tileData = new ChunkTileData[0];
}

[Serializable]
public struct ChunkTileData
{
    public TileType type;
    public Vector3 pos;
    /// <summary>
    /// Indices into the same set's tileData for each of the eight unmirrored directions, with -1
    /// for none; both Create helpers leave it null.
    /// </summary>
    public int[] neighbourIndices;

    /// <summary>
    /// Stores the tile's local position, which SpawnTiles turns back into world space through
    /// _root.
    /// </summary>
    public static ChunkTileData Create(Tile t)
    {
        var a = new ChunkTileData();
        a.type = t.tileType;
        a.pos = t._transform.localPosition;

        return a;
    }

    public static ChunkTileData Create(TileType t, Vector3 localPos)
    {
        var a = new ChunkTileData();
        a.type = t;
        a.pos = localPos;

        return a;
    }
}
