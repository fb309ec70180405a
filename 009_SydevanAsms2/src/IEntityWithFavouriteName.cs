/*
 * Adds a nullable Favourite flag to entities that already expose a Name.
 */
using System;

namespace Sydevan.Asms2
{
    public interface IEntityWithFavouriteName : IEntityWithName
    {
        Boolean? Favourite { get; set; }
    }
}
