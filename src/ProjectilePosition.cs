/*
 * Holds two fixed tables of 16 spawn offsets, one entry per 22.5-degree sector of a turret's
 * facing. TurretController.ProjectleTruePosition reads RockPos for turret IDs below 30 and PVOPos
 * for the rest.
 */
using UnityEngine;

public class ProjectilePosition{

    /// <summary>
    /// Entries k and (8 − k) mod 16 mirror each other in x, so 0 pairs with 8 and 9 with 15.
    /// Entries 10 to 14 are lifted by 0.11 in y.
    /// </summary>
    public static Vector3[] PVOPos =  {
                                new Vector3(-0.36f,0,0.23f),
                                new Vector3(-0.33f,0,0.33f),
                                new Vector3(-0.24f,0,0.4f),
                                new Vector3(-0.14f,0,0.47f),
                                new Vector3(0.01f,0,0.47f),
                                new Vector3(0.14f,0,0.47f),
                                new Vector3(0.24f,0,0.4f),
                                new Vector3(0.33f,0,0.33f),
                                new Vector3(0.36f,0,0.23f),
                                new Vector3(0.36f,0,0.12f),
                                new Vector3(0.3f,0.11f,-0.02f),
                                new Vector3(0.165f,0.11f,-0.09f),
                                new Vector3(0.01f,0.11f,-0.11f),
                                new Vector3(-0.165f,0.11f,-0.09f),
                                new Vector3(-0.3f,0.11f,-0.02f),
                                new Vector3(-0.36f,0,0.12f)
                            };
    /// <summary>
    /// Uses the same mirrored layout as PVOPos but a smaller radius, and only entries 11 to 13 are
    /// lifted. Index 4, (0, 0, 0.38), is the entry a turret facing +z receives.
    /// </summary>
    public static Vector3[] RockPos =  {
                                new Vector3(-0.33f,0,0.19f),
                                new Vector3(-0.27f,0,0.26f),
                                new Vector3(-0.2f,0,0.33f),
                                new Vector3(-0.11f,0,0.37f),
                                new Vector3(0,0,0.38f),
                                new Vector3(0.11f,0,0.37f),
                                new Vector3(0.2f,0,0.33f),
                                new Vector3(0.27f,0,0.26f),
                                new Vector3(0.33f,0,0.19f),
                                new Vector3(0.3f,0,0.08f),
                                new Vector3(0.22f,0,0),
                                new Vector3(0.14f,0.11f,-0.1f),
                                new Vector3(0,0.11f,-0.2f),
                                new Vector3(-0.14f,0.11f,-0.1f),
                                new Vector3(-0.22f,0,0),
                                new Vector3(-0.3f,0,0.08f)
                            };
}
