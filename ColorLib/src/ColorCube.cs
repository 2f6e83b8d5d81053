/*
 * Color cube whose stored value per color is a bool.
 */
namespace ColorLib
{
    public class ColorCube : GenericColorCube<bool>
    {
        public ColorCube() : base() { }

        public ColorCube(int size) : base(size) { }
    }
}
