/*
 * Curve constructions selectable per tangent corner, each with a fixed numeric value.
 */
namespace DALNEVAN.GleisachseObject
{
    public enum KonstruktionTyp
    {

        direktesAnschlusselement = 99,
        Verbundkurve = 1,
        Scheitelklothoide = 2,
        KorbBogen = 3,
        Wendeklothoide = 4,
        Eiklothoide = 5,
        KorbKlothoide = 6

    };
}
