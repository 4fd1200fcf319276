/*
 * Holds fifteen int constants, several with equal values, whose meaning is not given here. Because
 * each is a const, the compiler copies its value into every place that uses it, so an edit here
 * changes behaviour only where that code is rebuilt, and two constants that happen to share a
 * value stay independent when either one is changed.
 */
namespace JalleLin;

/// <summary>
/// The constants that GestureHooks reads.
/// </summary>
internal static class JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4
{
    internal const int JALLELIN_ITEMS_qd9eaff7dd1q1f071q6dc1eaab8qbc9e = 0;
    internal const int JALLELIN_ITEMS_q6ce717f2d4557b51q7ec8896a6f1f7d = 4;
    internal const int JALLELIN_ITEMS_qd3eb7a3a93d48c7455e0ebc30caqa0a = 2;
    internal const int JALLELIN_ITEMS_qfq586083023aa7003d7896dq6994acb = 1;
    internal const int JALLELIN_ITEMS_q21062c6383ef2f8eq3d8ca890q9e19d = 1;
    internal const int JALLELIN_ITEMS_ad7aad6d89d2386152e49340f42642dd = 0;
    internal const int JALLELIN_ITEMS_q5f869c47ba3339bb53ae1cqq7f8e49a = 550;
    internal const int JALLELIN_ITEMS_fde38304b83623338b8f419072aab83a = 0;
    internal const int JALLELIN_ITEMS_q5ef06dqe49q9ebd1b627e5q0c0a1aed = 0;
    internal const int JALLELIN_ITEMS_qq52fac5bq009e1175fa53d36e5c23de = 0;
    internal const int JALLELIN_ITEMS_q0eab4e9f9053f00c5355636e6369bcb = 128;
    internal const int JALLELIN_ITEMS_q1q6bdebca3e1bca0eeq77q872q581cq = 10;
    internal const int JALLELIN_ITEMS_q5885718ef62747455a4303f17b3f786 = 0;
    internal const int JALLELIN_ITEMS_q51q9ac5171qb5c206848ec2a15195q4 = 2;
    internal const int JALLELIN_ITEMS_bec27ceb5eb0caf4f2bb17591b0e6559 = 3;
}
