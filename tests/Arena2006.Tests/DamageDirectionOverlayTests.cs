/*
 * Shows hit crescents at angles 0 and π/2 and reads back the drawn lines: each crescent is 10
 * lines, with 0 pointing straight up and π/2 to the right, both 205.2 px from the centre (540 −
 * 205.2 = 334.8, 960 + 205.2 = 1165.2). Lines fade with each step, and 1.2 s after being shown
 * both crescents are gone, so a new hit leaves only 10 lines.
 */
using Godot;
using Xunit;

public class DamageDirectionOverlayTests
{
    [Fact]
    public void CrescentsPointAtHitsFadeAndAreDroppedAfterOneSecond()
    {
        var tree = EngineHost.CreateTree(new Vector2(1920, 1080));
        var overlay = new DamageDirectionOverlay();
        tree.Root.AddChild(overlay);
        Assert.Equal((new Vector2(1920, 1080), Control.MouseFilterEnum.Ignore), (overlay.Size, overlay.MouseFilter));

        overlay.ShowIndicator(0);
        overlay.ShowIndicator(Mathf.Pi / 2);
        tree.Step(0.1);
        var lines = overlay.GetDrawnLines();
        Assert.Equal(20, lines.Count);
        Assert.True(lines[5].From.IsEqualApprox(new Vector2(960, 334.8f)));
        Assert.True(lines[15].From.IsEqualApprox(new Vector2(1165.2f, 540)));
        Assert.Equal((1f, 0.34f, 0.12f), (lines[4].Color.R, lines[4].Color.G, lines[4].Color.B));
        Assert.Equal(0.81 * 0.99 * 0.78, lines[4].Color.A, 3);
        Assert.True(lines[4].Width > lines[0].Width && lines[4].Color.A > lines[0].Color.A);

        tree.Step(0.1);
        Assert.True(overlay.GetDrawnLines()[4].Color.A < lines[4].Color.A);
        tree.Step(0.5);
        tree.Step(0.5);
        overlay.ShowIndicator(Mathf.Pi);
        tree.Step(0.1);
        Assert.Equal(10, overlay.GetDrawnLines().Count);
    }
}
