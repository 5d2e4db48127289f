// Stand-in for the scrambled module initialiser of the string hiding that NCheck.Infastructure's resource classes call
// (SJPOlvId0yKxJVXgoa.uFXC8DSPy1qZyWrf3g.N2YM3h0z5XbkQ()). It does nothing.
namespace SJPOlvId0yKxJVXgoa
{
    public static class uFXC8DSPy1qZyWrf3g
    {
        public static void N2YM3h0z5XbkQ()
        {
        }
    }
}
