/*
 * Lets a sub-model report the ModelBase that contains it.
 */
using Peltadex.Mobile;

namespace MobileBullet
{
    public interface ISubModel {
        ModelBase ContainingModel { get; }
    }
}
