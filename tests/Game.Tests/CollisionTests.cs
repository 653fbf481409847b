/*
 * Checks Rectangle's collision tests on the x-z plane, and Matrix2x2's turns, against cases worked
 * out by hand. Each test builds rectangles from a centre, width, height and angle in degrees, then
 * asserts the boolean result. Where a ref normal is passed, it also checks the push direction
 * written to it. The matrix case checks that y passes through untouched and that the transposed
 * turn undoes the turn.
 */
using UnityEngine;
using Xunit;

public class CollisionTests
{
    // A 2 by 2 square centred at (x, 0, z), turned by angle degrees about y.
    private static Rectangle Square(float x, float z, float angle = 0f)
    {
        return new Rectangle(new Vector3(x, 0f, z), 2f, 2f, angle);
    }

    [Fact]
    public void Squares_collide_only_when_they_overlap_and_a_turned_corner_reaches_further()
    {
        // Each square reaches 1 from its centre, so centres 1.5 apart overlap and centres 2.3
        // apart leave a 0.3 gap.
        Assert.True(Rectangle.RectangleToRectangle(Square(0f, 0f), Square(1.5f, 0f)));
        Assert.False(Rectangle.RectangleToRectangle(Square(0f, 0f), Square(2.3f, 0f)));
        // Turned 45 degrees, the square's corner reaches about 1.414 towards the first square, to
        // x 0.886, which is inside that square's face at x 1.
        Assert.True(Rectangle.RectangleToRectangle(Square(0f, 0f), Square(2.3f, 0f, 45f)));
    }

    [Fact]
    public void A_circle_off_a_corner_is_measured_to_the_corner_and_pushed_out_along_the_nearest_face()
    {
        Vector3 normal = Vector3.zero;
        // The circle's centre lies 1 from the face at x 1, within radius 1.5, and the expected
        // normal points straight out along +x.
        Assert.True(Rectangle.CircleToRectangle(new Vector3(2f, 0f, 0f), 1.5f, Square(0f, 0f), ref normal));
        Assert.Equal(1f, normal.x, 4);
        Assert.Equal(0f, normal.z, 4);

        // Off the corner the nearest point is (1, 0, 1), about 1.414 away, so radius 1.5 reaches
        // it and 1.3 does not.
        Assert.True(Rectangle.CircleToRectangle(new Vector3(2f, 0f, 2f), 1.5f, Square(0f, 0f)));
        Assert.False(Rectangle.CircleToRectangle(new Vector3(2f, 0f, 2f), 1.3f, Square(0f, 0f)));
    }

    [Fact]
    public void A_circle_centred_inside_touches_and_records_where_it_is()
    {
        Rectangle square = Square(10f, 10f);
        Assert.True(Rectangle.RectangleToCircle(square, new Vector3(10f, 0f, 10f), 0.1f));
        // The test expects the y of lastTimeInsidePoints to differ from 100 after a hit and to
        // read 100 after the miss below, whose circle stands 2 beyond the face at x 11.
        Assert.NotEqual(100f, square.lastTimeInsidePoints.y);

        Assert.False(Rectangle.RectangleToCircle(square, new Vector3(13f, 0f, 10f), 0.1f));
        Assert.Equal(100f, square.lastTimeInsidePoints.y);
    }

    [Fact]
    public void A_point_is_inside_a_rectangle_along_its_turned_length()
    {
        Vector3 point = new Vector3(0f, 0f, 1.5f);
        // At angle 0 the height 2 runs along z and reaches 1, short of 1.5; turned 90 degrees, the
        // width 4 runs along z and reaches 2.
        Assert.False(Rectangle.PointToRectangle(point, new Rectangle(Vector3.zero, 4f, 2f, 0f)));
        Assert.True(Rectangle.PointToRectangle(point, new Rectangle(Vector3.zero, 4f, 2f, 90f)));
    }

    [Fact]
    public void Moving_a_rectangle_moves_its_world_corners()
    {
        Rectangle square = Square(0f, 0f);
        Assert.Equal(1f, square.Max.x, 4);

        // With the centre at x 5, Max and Min sit 1 either side of it in x.
        square.UpdateValue(new Vector3(5f, 0f, 0f));
        Assert.Equal(6f, square.Max.x, 4);
        Assert.Equal(4f, square.Min.x, 4);
    }

    [Fact]
    public void Matrix_turns_by_180_less_its_angle_and_its_transpose_turns_back()
    {
        Matrix2x2 m = new Matrix2x2(90f);
        // At 90 degrees the turn is 180 - 90 = 90, so (x 1, z 0) goes to (x 0, z 1) while y stays
        // 7. At angle 0 the turn is a full 180, so x 1 becomes -1.
        Vector3 turned = m.RotateXZ(new Vector3(1f, 7f, 0f));
        Assert.Equal(0f, turned.x, 4);
        Assert.Equal(7f, turned.y, 4);
        Assert.Equal(1f, turned.z, 4);
        Assert.Equal(-1f, new Matrix2x2(0f).RotateXZ(new Vector2(1f, 0f)).x, 4);

        Vector3 back = m.TransposeRotateXZ(m.RotateXZ(new Vector3(3f, 0f, 4f)));
        Assert.Equal(3f, back.x, 4);
        Assert.Equal(4f, back.z, 4);
    }
}
