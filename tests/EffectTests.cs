/*
 * Checks the game's visual effects by advancing frames with Engine.Frame or time with Host.Wait,
 * then reading back transforms, UI texts, vertex streams and meshes. Each test finds or builds its
 * objects after TestGame.Start. Geometry is compared with tolerances: three decimals for angles
 * and glyph positions, two for patrol points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class EffectTests
{
    [Fact]
    public void PointTextsRiseFadeAndGo()
    {
        TestGame.Start();
        var player = GameObject.Find("Player").GetComponent<Player>();
        player.AddXp(2);
        player.AddXp(-3);
        var canvas = GameObject.Find("PointCanvas").transform;
        // AddXp puts one point text per call under PointCanvas, in call order. A gain shows "+2";
        // a loss shows "Sato" above the negative amount, in large red type.
        Text plus = canvas.GetChild(0).GetComponent<Text>(), minus = canvas.GetChild(1).GetComponent<Text>();
        Assert.Equal("+2", plus.text);
        Assert.Equal("Sato\n-3", minus.text);
        Assert.Equal(60, minus.fontSize);
        Assert.Equal(new Color(1f, 0f, 0f), minus.color);
        float startY = plus.transform.position.y;

        // Half a second later the gain text has risen and faded more than the loss text, and
        // neither is opaque. By 1.1 s one of the two is gone, and by 1.8 s both are.
        Host.Wait(0.5f);
        Assert.True(plus.transform.position.y > startY);
        Assert.True(plus.color.a < minus.color.a && minus.color.a < 1f);
        Host.Wait(0.6f);
        Assert.Equal(1, canvas.childCount);
        Host.Wait(0.7f);
        Assert.Equal(0, canvas.childCount);
    }

    [Fact]
    public void ClearTextGlyphsTurnFastThenSlowlyNearUpright()
    {
        TestGame.Start();
        TestGame.PlayStage(0, 0);
        var clearText = GameObject.Find("ClearText").GetComponent<Text>();
        var angles = new List<float>();
        // The first six vertices are the first glyph's quad. With the default fontSize 14 it spans
        // (0,0) to (14,14), so its centre stays at (7,7) and each corner 7√2 ≈ 9.899 from it,
        // however the effect turns it.
        for (int i = 0; i < 150; i++)
        {
            Engine.Frame();
            List<UIVertex> quad = clearText.vertexStream;
            Vector3 center = (quad[0].position + quad[2].position) / 2f;
            Assert.Equal(7f, center.x, 3);
            Assert.Equal(7f, center.y, 3);
            Vector3 corner = quad[0].position - center;
            Assert.Equal(7f * Mathf.Sqrt(2f), corner.magnitude, 3);
            // The angle of v0 about the centre, shifted so that upright is 0: unturned, v0 lies at
            // -135°, and (-135 - 225 + 720) % 360 = 0.
            angles.Add((float)((Math.Atan2(corner.y, corner.x) * 180 / Math.PI - 225 + 720) % 360));
        }
        // Each step is the forward turn from one frame to the next, in [0,360); step i is
        // angles[i+1] - angles[i].
        var steps = angles.Skip(1).Select((a, i) => ((a - angles[i]) % 360 + 360) % 360).ToArray();
        // 500/60 degrees per frame is the fast turn; 10/60 is the slow one.
        Assert.Contains(steps, s => Math.Abs(s - 500f / 60f) < 0.01f);
        for (int i = 0; i < steps.Length; i++)
        {
            if (Math.Abs(steps[i] - 10f / 60f) < 0.01f)
            {
                // A slow step may only start within 10 degrees either side of upright, that is
                // from 349.9 to 360 or from 0 to 10.
                Assert.True(angles[i] >= 349.9f || angles[i] <= 10f);
            }
        }
        Assert.Contains(steps, s => Math.Abs(s - 10f / 60f) < 0.01f);
    }

    [Fact]
    public void RotationTurnsUntilClickedOff()
    {
        TestGame.Start();
        var spinner = new GameObject("Spinner").AddComponent<rotation>();
        spinner.yRotation = 2f;
        Host.Wait(0.5f);
        // yRotation 2 must turn it between 40 and 62 degrees in half a second. After clickOff the
        // angle holds to three decimals, and clickOn resumes the turning.
        float turned = spinner.transform.localEulerAngles.y;
        Assert.InRange(turned, 40f, 62f);
        spinner.clickOff();
        Host.Wait(0.5f);
        Assert.Equal(turned, spinner.transform.localEulerAngles.y, 3);
        spinner.clickOn();
        Host.Wait(0.5f);
        Assert.True(spinner.transform.localEulerAngles.y > turned + 40f);
    }

    [Fact]
    public void FallEffectsTurnARandomAmountOnEachEnable()
    {
        TestGame.Start();
        TestGame.PlayStage(0, 0);
        // The clones are found through the Untagged tag and then filtered by name.
        var effects = GameObject.FindGameObjectsWithTag("Untagged").Where(go => go.name == "FallEffect(Clone)").ToArray();
        Assert.True(effects.Length >= 2);
        // Euler angles lie in [0,360), so a sum of 0 means x and z are both 0 and only y is
        // turned. Distinct shows that no two clones share a y angle.
        Assert.All(effects, e => Assert.Equal(0f, e.transform.localEulerAngles.x + e.transform.localEulerAngles.z, 3));
        Assert.Equal(effects.Length, effects.Select(e => e.transform.localEulerAngles.y).Distinct().Count());
        float before = effects[0].transform.localEulerAngles.y;
        effects[0].SetActive(false);
        effects[0].SetActive(true);
        // Disabling and enabling again draws a new y angle.
        Assert.NotEqual(before, effects[0].transform.localEulerAngles.y);
    }

    [Fact]
    public void HoleMeshIsTurnedInsideOut()
    {
        TestGame.Start();
        var renderer = GameObject.Find("Renderer");
        Mesh mesh = renderer.GetComponent<MeshFilter>().mesh;
        Assert.All(mesh.normals, n => Assert.Equal(-1f, n.y));
        // Each triangle has its first two indices swapped compared with 0,1,2 and 2,3,0, which
        // reverses the winding, and all normals point down. The collider uses the same mesh
        // object.
        Assert.Equal(new[] { 1, 0, 2, 3, 2, 0 }, mesh.GetTriangles(0));
        Assert.Same(mesh, renderer.GetComponent<MeshCollider>().sharedMesh);
    }

    [Fact]
    public void YamadaPatrolsRunsAwayAndCountsItsFall()
    {
        TestGame.Start();
        // Counters and points are reset so that the fall below counts from zero.
        GameState.FalledSatoCount = 0;
        GameState.FalledSatoKingCount = 0;
        GameState.Instance.ClearPoints();
        var go = new GameObject("Yamada");
        go.AddComponent<Rigidbody>().isKinematic = true;
        var agent = go.AddComponent<NavMeshAgent>();
        agent.speed = 4f;
        var yamada = go.AddComponent<Yamada>();
        yamada.IsKing = true;
        yamada.Point = 3;
        yamada.PatrolPatternIndex = 1;
        yamada.EffectGO = GameObject.Find("Player").GetComponent<Player>().EffectGO;
        go.transform.position = new Vector3(3f, 0f, 3f);
        yamada.Init(GameObject.Find("SatoPatrolPoints"));
        // Init sets the scale; its y, between 10 and 20, sets the fall depth checked below.
        float size = go.transform.localScale.y;
        Assert.InRange(size, 10f, 20f);
        Vector3 first = agent.destination;
        // The patrol points seen here sit at (±3.54, ±3.54), about 5 from the origin. Pattern 1
        // starts at (3.54, 3.54), and with the player far away the next ManualUpdate moves on to
        // (-3.54, 3.54).
        Assert.Equal(3.54f, first.x, 2);
        Assert.Equal(3.54f, first.z, 2);

        var farPlayer = new Vector3(50f, 0f, 50f);
        yamada.ManualUpdate(farPlayer);
        Assert.Equal(-3.54f, agent.destination.x, 2);
        Assert.Equal(3.54f, agent.destination.z, 2);

        go.transform.position = new Vector3(0.5f, 0f, 0.5f);
        // Running away from a player at (1.5, 1.5), next to it, sends the destination to (-3.54,
        // -3.54), the point on the far side from the player.
        yamada.IsRunAway = true;
        Engine.Frame();
        yamada.ManualUpdate(new Vector3(1.5f, 0f, 1.5f));
        Assert.Equal(-3.54f, agent.destination.x, 2);
        Assert.Equal(-3.54f, agent.destination.z, 2);

        go.transform.position = new Vector3(0f, -1.4f, 0f);
        yamada.ManualUpdate(farPlayer);
        Assert.False(yamada.IsFalled);
        // The fall depth scales with size. With size 10 the line is at -13, so -1.4 is not deep
        // enough, while -13.1 is.
        go.transform.position = new Vector3(0f, -1.3f * size - 0.1f, 0f);
        yamada.ManualUpdate(farPlayer);
        Assert.True(yamada.IsFalled);
        // A fall deactivates the object and counts a Sato and, since IsKing is set, a king Sato.
        // It also records Point 3 and spawns a clear effect at ground level, scaled to the same
        // size.
        Assert.False(go.activeSelf);
        Assert.Equal(1, GameState.FalledSatoCount);
        Assert.Equal(1, GameState.FalledSatoKingCount);
        Assert.Equal(new[] { 3 }, GameState.Instance.GetAllPoints());
        var effect = GameObject.Find("ClearEffect(Clone)");
        Assert.Equal(0f, effect.transform.position.y);
        Assert.Equal(size, effect.transform.localScale.y);
    }
}
