/*
 * Transition types; both enums share their first four members in order, and the internal one adds
 * Eiklothoide.
 */
namespace DALNEVAN.Klothoiden
{
    public enum InternalKlothoideType { None, Ohne, Klothoide, Sinuide, Eiklothoide }

    public enum KlothoideTyp { None, Ohne, Klothoide, Sinuide}
}
