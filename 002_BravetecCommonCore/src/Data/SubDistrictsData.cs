/*
 * Maps each sub-district enum value to a hard-coded polygon. Each polygon is a two-dimensional
 * double array with one vertex per row and two values per vertex. GetPolygonForDistrict is the
 * only method: a switch picks the private static array whose name matches the enum value, and a
 * value with no case gets an empty 0 by 0 array. The 56 arrays are built once by static
 * initializers before the type is first used and are handed out by reference, so every caller
 * shares the same instances. Every array repeats its first row as its last. Across the data the
 * first column runs from 53.83332 to 53.98100 and the second from 27.40748 to 27.70228.
 */
using Bravetec.Common.Core.Entities;


namespace Bravetec.Common.Core.Data
{
    /// <summary>
    /// Holds no instance state: every member is static, so the class is used through its type name
    /// and never needs an instance.
    /// </summary>
    public class SubDistrictsData
    {
        /// <summary>
        /// Returns the polygon for one district by direct lookup, with no computation. For a real
        /// polygon, result.GetLength(0) is the vertex count and result.GetLength(1) is 2; for the
        /// empty fallback both are 0. The array returned is the shared static field itself, so a
        /// caller that writes into it changes the polygon for every later call; treat it as
        /// read-only and clone it before editing. Example: Angarskaya gives 14 rows, and rows 0 and
        /// 13 are both {53.86387, 27.66744}, so pairing row i with row i+1 for i from 0 to 12 walks
        /// all 13 edges of the closed outline without wrapping around.
        /// </summary>
        public static double[,] GetPolygonForDistrict(MinskSubDistrict district)
        {
            // The 56 cases each return the field spelled exactly like the enum member. A new
            // district needs both a case here and an array below; without the case, the value
            // falls through to the empty result.
            switch(district)
            {
                case MinskSubDistrict.Akademia_Cheluskincev_Moskovskaya:
                    return Akademia_Cheluskincev_Moskovskaya;
                case MinskSubDistrict.Angarskaya:
                    return Angarskaya;
                case MinskSubDistrict.Baranovschina:
                    return Baranovschina;
                case MinskSubDistrict.Bolshaya_Slepianka:
                    return Bolshaya_Slepianka;
                case MinskSubDistrict.Brilevichi:
                    return Brilevichi;
                case MinskSubDistrict.Vesninka:
                    return Vesninka;
                case MinskSubDistrict.Vesnianka:
                    return Vesnianka;
                case MinskSubDistrict.Vostok:
                    return Vostok;
                case MinskSubDistrict.Grushevka:
                    return Grushevka;
                case MinskSubDistrict.Dombrovka:
                    return Dombrovka;
                case MinskSubDistrict.Drazhnia:
                    return Drazhnia;
                case MinskSubDistrict.Zapad:
                    return Zapad;
                case MinskSubDistrict.Zacen:
                    return Zacen;
                case MinskSubDistrict.Zeleny_Lug:
                    return Zeleny_Lug;
                case MinskSubDistrict.Zolotaya_Gorka:
                    return Zolotaya_Gorka;
                case MinskSubDistrict.Kamennaya_Gorka:
                    return Kamennaya_Gorka;
                case MinskSubDistrict.Kaskad:
                    return Kaskad;
                case MinskSubDistrict.Komarovka:
                    return Komarovka;
                case MinskSubDistrict.Krasnaya_Sloboda:
                    return Krasnaya_Sloboda;
                case MinskSubDistrict.Krasny_Bor:
                    return Krasny_Bor;
                case MinskSubDistrict.Kuntsevschina:
                    return Kuntsevschina;
                case MinskSubDistrict.Kurasovschina:
                    return Kurasovschina;
                case MinskSubDistrict.Lebiazhy:
                    return Lebiazhy;
                case MinskSubDistrict.Loshitsa:
                    return Loshitsa;
                case MinskSubDistrict.Malinovka:
                    return Malinovka;
                case MinskSubDistrict.Masukovschina:
                    return Masukovschina;
                case MinskSubDistrict.Mayakovskogo:
                    return Mayakovskogo;
                case MinskSubDistrict.Mayak_Minska:
                    return Mayak_Minska;
                case MinskSubDistrict.Medvezhino:
                    return Medvezhino;
                case MinskSubDistrict.Minsk_Arena:
                    return Minsk_Arena;
                case MinskSubDistrict.Minsk_Mir:
                    return Minsk_Mir;
                case MinskSubDistrict.Mihalovo:
                    return Mihalovo;
                case MinskSubDistrict.Novaya_Borovaya:
                    return Novaya_Borovaya;
                case MinskSubDistrict.Novinki:
                    return Novinki;
                case MinskSubDistrict.Orlovskaya:
                    return Orlovskaya;
                case MinskSubDistrict.Osmolovka:
                    return Osmolovka;
                case MinskSubDistrict.Partizanskiy:
                    return Partizanskiy;
                case MinskSubDistrict.Petrovschina:
                    return Petrovschina;
                case MinskSubDistrict.PrPushkina_Tivali:
                    return PrPushkina_Tivali;
                case MinskSubDistrict.Raduzhnyi:
                    return Raduzhnyi;
                case MinskSubDistrict.Rakovskoe_shosse:
                    return Rakovskoe_shosse;
                case MinskSubDistrict.Severny_Poselok:
                    return Severny_Poselok;
                case MinskSubDistrict.Selhozposelok:
                    return Selhozposelok;
                case MinskSubDistrict.Serebrianka:
                    return Serebrianka;
                case MinskSubDistrict.Serova:
                    return Serova;
                case MinskSubDistrict.Slepianka:
                    return Slepianka;
                case MinskSubDistrict.Stepianka:
                    return Stepianka;
                case MinskSubDistrict.Suharevo:
                    return Suharevo;
                case MinskSubDistrict.Traktorozavodny_Poselok:
                    return Traktorozavodny_Poselok;
                case MinskSubDistrict.Tuchinka:
                    return Tuchinka;
                case MinskSubDistrict.Uruchie:
                    return Uruchie;
                case MinskSubDistrict.Centr:
                    return Centr;
                case MinskSubDistrict.Cna_Edkova:
                    return Cna_Edkova;
                case MinskSubDistrict.Chizhovka:
                    return Chizhovka;
                case MinskSubDistrict.Chkalovskiy:
                    return Chkalovskiy;
                case MinskSubDistrict.Yugozapad:
                    return Yugozapad;
            }
            // Reached for any value with no case above, for example an integer cast to
            // MinskSubDistrict that matches no listed member. A fresh empty array is allocated on
            // each such call. With GetLength(0) equal to 0, a loop over its rows runs zero times,
            // so callers get no vertices rather than null or an exception.
            return new double[0, 0];
        }

        /// <summary>
        /// 20 rows whose row 19 repeats row 0 {53.93517, 27.6361}, giving 19 distinct vertices and
        /// 19 edges. Rows written with four decimals, such as 53.9338, are the same doubles as
        /// their five-decimal forms.
        /// </summary>
        static double[,] Akademia_Cheluskincev_Moskovskaya = new double[,]
        {
            {  53.93517,  27.6361 },
            {  53.9338,  27.63223 },
            { 53.93128, 27.62296 },
            { 53.92855, 27.61242 },
            { 53.92895, 27.61009 },
            { 53.92647, 27.60417 },
            { 53.92453, 27.59876 },
            { 53.92589, 27.59415 },
            { 53.91694, 27.58445 },
            { 53.91664, 27.58604 },
            {  53.9129, 27.59231 },
            { 53.91093, 27.59530 },
            { 53.90625, 27.59097 },
            { 53.90251, 27.60320 },
            { 53.90697, 27.61329 },
            {  53.9145,  27.62904 },
            { 53.91733, 27.63625 },
            { 53.92658, 27.63942 },
            { 53.93208, 27.63856 },
            {  53.93517, 27.6361 }
        };

        /// <summary>
        /// 14 rows closing back on {53.86387, 27.66744}. Like every field here it is private,
        /// static and not readonly: only this class can replace the reference, but callers of
        /// GetPolygonForDistrict can still change its contents.
        /// </summary>
        static double[,] Angarskaya = new double[,]
        {
            { 53.86387, 27.66744 },
            { 53.86818, 27.67500 },
            { 53.86894, 27.67774 },
            { 53.86813, 27.68178 },
            { 53.87172, 27.68392 },
            {  53.88103,  27.67852 },
            {  53.8873,  27.66976 },
            { 53.89388, 27.67895 },
            { 53.89125, 27.69225 },
            { 53.88442, 27.69517 },
            { 53.87126, 27.69225 },
            { 53.86217, 27.68341 },
            { 53.86111, 27.67723 },
            { 53.86387, 27.66744 }
        };

        /// <summary>
        /// 8 rows, 7 distinct vertices, spanning 53.90385–53.90686 in the first column and
        /// 27.43581–27.46302 in the second. Its rows 0 and 1 also appear in Kuntsevschina, so
        /// moving either point in only one array makes the two outlines stop meeting there.
        /// </summary>
        static double[,] Baranovschina = new double[,]
        {
            {  53.9068,  27.43602 },
            { 53.90621, 27.45004 },
            { 53.90686, 27.46227 },
            { 53.90385,  27.46302 },
            { 53.90423, 27.45375 },
            {  53.9047,  27.44150 },
            { 53.90475, 27.43581},
            {  53.9068,  27.43602 }
        };

        /// <summary>
        /// 8 rows closed at {53.91773, 27.63995}, spanning 53.91732–53.92763 in the first column
        /// and 27.63995–27.65493 in the second.
        /// </summary>
        static double[,] Bolshaya_Slepianka = new double[,]
        {
            {53.91773, 27.63995 },
            {53.92230, 27.64240 },
            {53.92539, 27.64626 },
            {53.92763, 27.64914 },
            {53.92685, 27.65493 },
            {53.91894, 27.65399 },
            {53.91732, 27.64914 },
            {53.91773, 27.63995 }
        };

        /// <summary>
        /// 13 rows, 12 distinct vertices, closing on {53.84583, 27.47230}. A trailing zero as in
        /// 27.47230 yields the same double as 27.4723.
        /// </summary>
        static double[,] Brilevichi = new double[,]
        {
            { 53.84583, 27.47230 },
            { 53.85048, 27.47488 },
            { 53.85451, 27.47655 },
            { 53.85723, 27.47805 },
            { 53.85622, 27.48471 },
            { 53.85341, 27.49114 },
            { 53.85321, 27.49535 },
            { 53.84943, 27.49556 },
            { 53.84532, 27.48862 },
            { 53.84221, 27.48270 },
            { 53.84216, 27.47669 },
            { 53.84340, 27.47210 },
            { 53.84583, 27.47230 }
        };

        /// <summary>
        /// 7 rows. The comma after the last row is legal in a C# array initializer and adds no row,
        /// so GetLength(0) stays 7. This array is separate from Vesnianka below; each enum member
        /// reaches only its own field.
        /// </summary>
        static double[,] Vesninka = new double[,]
        {
            { 53.93753, 27.47974 },
            { 53.94185, 27.48142 },
            { 53.94703, 27.47708 },
            { 53.94511, 27.46618},
            { 53.94238, 27.46502 },
            { 53.93907, 27.47236 },
            { 53.93753, 27.47974 },
        };

        /// <summary>
        /// 7 rows closing on {53.93577, 27.49667}. Row 2's first value, written 53.93, parses to
        /// the same double as 53.93000.
        /// </summary>
        static double[,] Vesnianka = new double[,]
        {
            { 53.93577, 27.49667 },
            { 53.93182, 27.48903 },
            {  53.93,  27.48912 },
            { 53.92637, 27.50706 },
            { 53.93011, 27.51315 },
            { 53.93344,  27.50594 },
            { 53.93577, 27.49667 },
        };

        /// <summary>
        /// 7 distinct vertices: rows 0 and 7 are both {53.93107, 27.63907}, and the trailing comma
        /// after row 7 adds nothing.
        /// </summary>
        static double[,] Vostok = new double[,]
        {
            {  53.93107, 27.63907 },
            {  53.93575, 27.65598 },
            {  53.94234, 27.65242 },
            {  53.94482, 27.63347 },
            {  53.94164, 27.62586 },
            { 53.9385, 27.63139 },
            { 53.93552, 27.63676 },
            {  53.93107, 27.63907 },
        };

        /// <summary>
        /// 13 rows; the first column stays within 53.87811–53.90317 and the second within
        /// 27.49864–27.53188, closing on {53.8839, 27.50448}.
        /// </summary>
        static double[,] Grushevka = new double[,]
        {
            { 53.8839, 27.50448 },
            { 53.8879, 27.50165 },
            { 53.89331, 27.49864 },
            { 53.8969, 27.5071 },
            { 53.90029, 27.51821 },
            { 53.90317, 27.52561},
            { 53.89746, 27.52964 },
            { 53.89435, 27.53188 },
            { 53.88868, 27.53124 },
            {  53.88249, 27.529 },
            {  53.87811, 27.51609},
            {  53.88153, 27.50725 },
            {   53.8839, 27.50448 }
        };

        /// <summary>
        /// 25 rows, one of the densest outlines with 24 distinct vertices, closing on {53.91628,
        /// 27.43708}.
        /// </summary>
        static double[,] Dombrovka = new double[,]
        {
            {53.91628, 27.43708 },
            {53.91835, 27.43730 },
            {53.92093, 27.43828 },
            {53.92290, 27.43936 },
            {53.92540, 27.44137 },
            {53.92689, 27.44270 },
            {53.92586, 27.44618 },
            {53.92430, 27.45120 },
            {53.92383, 27.45335 },
            {53.92367, 27.45620 },
            {53.92218, 27.45615 },
            {53.92220, 27.45767 },
            {53.92166, 27.45961 },
            {53.92086, 27.46201 },
            {53.91972, 27.46540 },
            {53.91910, 27.46701 },
            {53.91818, 27.46547 },
            {53.91622, 27.46304 },
            {53.91734, 27.45601 },
            {53.91785, 27.45159 },
            {53.91762, 27.44740 },
            {53.91689, 27.44408 },
            {53.91655, 27.44262 },
            {53.91614, 27.43888 },
            {53.91628, 27.43708 }
        };

        /// <summary>
        /// 12 rows with a trailing comma, closing at {53.88129, 27.65577}.
        /// </summary>
        static double[,] Drazhnia = new double[,]
        {
            { 53.88129, 27.65577 },
            {  53.8861,  27.65045},
            {   53.895,  27.64315 },
            {  53.90365, 27.63564 },
            {  53.90697, 27.64569 },
            {  53.90626, 27.65874 },
            {  53.90156, 27.66518 },
            {  53.89716, 27.65900 },
            {  53.89169, 27.66071 },
            {  53.88765, 27.65900 },
            {  53.88396, 27.65771 },
            {  53.88129, 27.65577 },
        };

        /// <summary>
        /// 8 rows spanning 53.89060–53.90689 by 27.43476–27.45450, closed at {53.90689, 27.43579}.
        /// </summary>
        static double[,] Zapad = new double[,]
        {
            { 53.90689, 27.43579 },
            { 53.89566, 27.43476 },
            { 53.89187, 27.44240 },
            { 53.89060, 27.45450 },
            { 53.89384, 27.45253 },
            { 53.90193, 27.45347 },
            { 53.90633, 27.45416 },
            { 53.90689, 27.43579 }
        };

        /// <summary>
        /// 7 rows. Row 1 {53.98100, 27.50486} holds the largest first-column value of all the
        /// arrays here.
        /// </summary>
        static double[,] Zacen = new double[,]
        {
            { 53.96868, 27.52322 },
            {  53.98100,  27.50486 },
            { 53.96782, 27.49428 },
            { 53.94894, 27.50201 },
            { 53.94606, 27.51068 },
            { 53.95323, 27.52458 },
            { 53.96868, 27.52322 }
        };

        /// <summary>
        /// 26 rows, the most of any field, closing on {53.95462, 27.57691}. Walking consecutive row
        /// pairs visits 25 edges.
        /// </summary>
        static double[,] Zeleny_Lug = new double[,]
        {
            { 53.95462, 27.57691 },
            { 53.94846, 27.57305 },
            { 53.94735, 27.59086 },
            { 53.94745, 27.59704 },
            { 53.94545, 27.59592 },
            { 53.94374, 27.60219 },
            { 53.94467, 27.60961 },
            { 53.93521, 27.59567 },
            { 53.92811, 27.58760 },
            { 53.92614, 27.59412 },
            { 53.92463, 27.59871 },
            { 53.92849,  27.60871 },
            { 53.92912, 27.61017 },
            { 53.92811, 27.61133 },
            { 53.93118, 27.62331 },
            {  53.93407, 27.63288 },
            {  53.94286, 27.63022 },
            {  53.94448, 27.63382 },
            {  53.94205, 27.64335 },
            {  53.94612, 27.65142 },
            {  53.95304, 27.64485 },
            {  53.96218, 27.61919 },
            {  53.96486, 27.60949 },
            {  53.96178, 27.59756 },
            { 53.96048, 27.58276 },
            { 53.95462, 27.57691}
        };

        /// <summary>
        /// 10 rows with a trailing comma, closed on {53.91054, 27.57803}.
        /// </summary>
        static double[,] Zolotaya_Gorka = new double[,]
        {
            { 53.91054, 27.57803 },
            { 53.90862, 27.58202 },
            {  53.9071,  27.5876 },
            { 53.91084, 27.59043 },
            {  53.9137,  27.59111 },
            { 53.91496, 27.58888 },
            { 53.9133, 27.58609 },
            { 53.91499, 27.58257 },
            { 53.91304, 27.58013 },
            { 53.91054, 27.57803 },
        };

        /// <summary>
        /// 16 rows. Row 4 is written {53.90691, 27.43572,}; C# allows the inner trailing comma, so
        /// the row still holds exactly two values and the rectangular shape holds (a third value
        /// would not compile). Rows 7 and 8 are the same points as rows 3 and 2 of Masukovschina,
        /// and row 5 equals row 1 of Kuntsevschina. Row 13 holds the smallest second-column value,
        /// 27.40748.
        /// </summary>
        static double[,] Kamennaya_Gorka = new double[,]
        {
            { 53.89677, 27.41018 },
            { 53.89687, 27.42271 },
            { 53.90314, 27.42323 },
            {  53.9077, 27.42464 },
            { 53.90691, 27.43572,},
            { 53.91587, 27.43665 },
            { 53.92128, 27.438033 },
            { 53.92697, 27.44262 },
            { 53.93115, 27.44580 },
            {  53.93654, 27.42838 },
            {  53.92789, 27.42069 },
            { 53.91858,  27.41381 },
            { 53.91095,  27.41046 },
            { 53.90473,  27.40748 },
            { 53.90048, 27.40791 },
            { 53.89677, 27.41018 },
        };

        /// <summary>
        /// 10 rows with a trailing comma; a small outline spanning only 53.90752–53.91169 by
        /// 27.51559–27.52334.
        /// </summary>
        static double[,] Kaskad = new double[,]
        {
            { 53.90802, 27.51559 },
            { 53.90968, 27.51589 },
            { 53.90960, 27.51705 },
            { 53.91169, 27.51808 },
            {  53.9114,  27.52134},
            { 53.90998, 27.52295 },
            { 53.90874, 27.52334 },
            { 53.90752, 27.52224 },
            {  53.90788, 27.51838},
            { 53.90802, 27.51559 },
        };

        /// <summary>
        /// 8 rows closed on {53.92792, 27.57355}.
        /// </summary>
        static double[,] Komarovka = new double[,]
        {
            { 53.92792, 27.57355 },
            { 53.92155, 27.58891 },
            { 53.91508, 27.58192 },
            { 53.91346, 27.57492 },
            { 53.91609, 27.57153 },
            { 53.91933, 27.56587 },
            { 53.92463, 27.57009 },
            { 53.92792, 27.57355 }
        };

        /// <summary>
        /// 7 rows closed on {53.84652, 27.65434}.
        /// </summary>
        static double[,] Krasnaya_Sloboda = new double[,]
        {
            { 53.84652, 27.65434 },
            { 53.85009, 27.65498 },
            { 53.84986, 27.66537 },
            { 53.84907, 27.67056 },
            { 53.84586, 27.66653 },
            { 53.84609, 27.65833 },
            { 53.84652, 27.65434 }
        };

        /// <summary>
        /// 11 rows, 10 distinct vertices, closing on {53.89597, 27.42303}.
        /// </summary>
        static double[,] Krasny_Bor = new double[,]
        {
            { 53.89597, 27.42303 },
            {  53.8993, 27.42298 },
            { 53.90381, 27.42388 },
            { 53.90764, 27.42450 },
            { 53.90716, 27.43016 },
            { 53.90690, 27.43582 },
            { 53.90323, 27.43540 },
            { 53.89955, 27.43493 },
            { 53.89552, 27.43463 },
            { 53.89585, 27.42860 },
            { 53.89597, 27.42303 }
        };

        /// <summary>
        /// 9 rows. Rows 0 and 6 repeat Baranovschina's rows 0 and 1, and row 1 repeats row 5 of
        /// Kamennaya_Gorka, so these three points are shared between outlines. Row 8 is written
        /// 53.9068 like row 0, the same double as 53.90680.
        /// </summary>
        static double[,] Kuntsevschina = new double[,]
        {
            {  53.9068,  27.43602 },
            { 53.91587, 27.43665 },
            { 53.91647, 27.44240 },
            { 53.91779, 27.44953 },
            { 53.91708, 27.45605 },
            { 53.90631, 27.45545 },
            { 53.90621, 27.45004 },
            { 53.90661, 27.44292 },
            { 53.9068,  27.43602 }
        };

        /// <summary>
        /// 12 rows closed at {53.84143, 27.48302}.
        /// </summary>
        static double[,] Kurasovschina = new double[,]
        {
            { 53.84143, 27.48302 },
            { 53.8391, 27.50207 },
            { 53.83687, 27.52456 },
            { 53.83617, 27.5328 },
            { 53.84867, 27.53593 },
            { 53.85809, 27.53997 },
            { 53.863, 27.53263 },
            { 53.87077, 27.52224 },
            { 53.86138, 27.51211 },
            { 53.85181, 27.49958 },
            { 53.84559, 27.49143 },
            { 53.84143, 27.48302 }
        };

        /// <summary>
        /// 6 rows spanning 53.93011–53.94537 by 27.44790–27.47979. Row 4 {53.93762, 27.47979} is
        /// also row 0 of Raduzhnyi.
        /// </summary>
        static double[,] Lebiazhy = new double[,]
        {
            { 53.94537, 27.45751 },
            { 53.93764, 27.44790},
            { 53.93249, 27.45897 },
            { 53.93011, 27.47785 },
            { 53.93762, 27.47979 },
            { 53.94537, 27.45751 }
        };

        /// <summary>
        /// 11 rows closed at {53.85019, 27.55598}.
        /// </summary>
        static double[,] Loshitsa = new double[,]
        {
            { 53.85019, 27.55598 },
            { 53.84477, 27.55641 },
            { 53.83849, 27.56044 },
            { 53.83358, 27.56559 },
            { 53.83353, 27.58336 },
            { 53.83378, 27.59873 },
            { 53.83824,  27.59976 },
            { 53.84735, 27.58465 },
            { 53.85169,  27.57150 },
            {  53.8528, 27.55666 },
            { 53.85019, 27.55598 }
        };

        /// <summary>
        /// 21 rows closing on {53.84408, 27.46485}. Row 8 {53.86255, 27.45729} is also row 1 of
        /// Yugozapad.
        /// </summary>
        static double[,] Malinovka = new double[,]
        {
            { 53.84408, 27.46485 },
            { 53.84494, 27.46903 },
            { 53.84775, 27.47354 },
            { 53.85016, 27.47466 },
            { 53.85322, 27.47582 },
            { 53.8574,  27.47761 },
            { 53.85866, 27.46999 },
            { 53.86018, 27.46332 },
            { 53.86255, 27.45729 },
            {  53.8649,  27.45348 },
            { 53.86764, 27.45665 },
            { 53.86783, 27.45234 },
            { 53.86685, 27.44588 },
            { 53.86789, 27.43413 },
            { 53.86617, 27.42529 },
            {  53.85836,  27.42876 },
            {  53.8536,   27.43298 },
            { 53.84918, 27.43938 },
            { 53.84543, 27.44925 },
            { 53.84422, 27.45663 },
            { 53.84408, 27.46485 }
        };

        /// <summary>
        /// 21 rows closing on {53.93708, 27.42817}; its rows 2 and 3 are the points it shares with
        /// Kamennaya_Gorka.
        /// </summary>
        static double[,] Masukovschina = new double[,]
        {
            { 53.93708, 27.42817 },
            { 53.93354, 27.43736},
            { 53.93115, 27.44580},
            {  53.92697, 27.44262 },
            { 53.92475, 27.45006 },
            { 53.92389, 27.45367 },
            { 53.92384, 27.45624 },
            { 53.92257, 27.45616 },
            { 53.91894, 27.46800 },
            { 53.92242,  27.47247 },
            { 53.92413,  27.47605 },
            { 53.92331, 27.48556 },
            { 53.92227, 27.49423 },
            { 53.92017,  27.49856 },
            { 53.92677,  27.5062  },
            {  53.9294, 27.49547 },
            { 53.93011, 27.47856 },
            { 53.93275, 27.45679 },
            { 53.94068, 27.43969 },
            { 53.94275, 27.4354 },
            { 53.93708, 27.42817 }
        };

        /// <summary>
        /// 11 rows closed on {53.88313, 27.56279}; the extra spaces inside some rows change no
        /// value.
        /// </summary>
        static double[,] Mayakovskogo = new double[,]
        {
            { 53.88313, 27.56279 },
            { 53.87301, 27.56142 },
            { 53.86374, 27.55910 },
            { 53.85861, 27.55770 },
            { 53.85968,  27.57177 },
            { 53.86023, 27.57907 },
            { 53.86206, 27.58087 },
            { 53.86914, 27.57821 },
            { 53.87375, 27.58413 },
            { 53.88579,  27.57263 },
            { 53.88313,  27.56279 }
        };

        /// <summary>
        /// 7 rows closed on {53.92743, 27.65004}.
        /// </summary>
        static double[,] Mayak_Minska = new double[,]
        {
            { 53.92743, 27.65004 },
            { 53.92705, 27.65506 },
            { 53.93067, 27.65875 },
            { 53.93567, 27.65622 },
            { 53.93342, 27.64776 },
            { 53.93031,  27.64875 },
            { 53.92743, 27.65004 }
        };

        /// <summary>
        /// 8 rows closed on {53.89955, 27.46324}.
        /// </summary>
        static double[,] Medvezhino = new double[,]
        {
            { 53.89955, 27.46324 },
            { 53.90112, 27.46873 },
            { 53.90170, 27.47379 },
            { 53.89854, 27.47422 },
            { 53.89384, 27.47471 },
            { 53.89379, 27.46849 },
            {  53.89346, 27.46291 },
            {  53.89955, 27.46324 }
        };

        /// <summary>
        /// 8 rows closed on {53.93061, 27.47759}.
        /// </summary>
        static double[,] Minsk_Arena = new double[,]
        {
            {  53.93061, 27.47759 },
            {  53.93632, 27.47888 },
            {  53.93781, 27.48008 },
            {  53.93687, 27.49394 },
            {  53.93563,  27.49712 },
            {  53.93146, 27.48978 },
            { 53.93005, 27.48952 },
            {  53.93061, 27.47759 }
        };

        /// <summary>
        /// 12 rows closed on {53.85765, 27.53880}.
        /// </summary>
        static double[,] Minsk_Mir = new double[,]
        {
            { 53.85765, 27.53880 },
            { 53.85757, 27.55614 },
            { 53.86132,  27.55820 },
            { 53.87179, 27.56086 },
            { 53.87222,  27.54885 },
            { 53.87291,  27.54022 },
            { 53.87287,  27.53024 },
            { 53.87406,  27.52621 },
            { 53.86925,  27.52274 },
            { 53.86435, 27.53119 },
            { 53.86083, 27.53638 },
            { 53.85765, 27.53880 }
        };

        /// <summary>
        /// 16 rows closed on {53.87710, 27.48051}.
        /// </summary>
        static double[,] Mihalovo = new double[,]
        {
            { 53.87710, 27.48051 },
            {  53.87743, 27.47043 },
            { 53.88033, 27.47158 },
            { 53.88302, 27.48223 },
            { 53.88582, 27.49188 },
            { 53.88679, 27.50145 },
            { 53.88135, 27.50802},
            { 53.87807, 27.51571 },
            { 53.87594, 27.52069 },
            { 53.86987, 27.51831 },
            { 53.86446, 27.51290 },
            { 53.86805, 27.50767 },
            { 53.86967, 27.49947 },
            { 53.87286, 27.49243 },
            { 53.87614, 27.48797 },
            { 53.87710, 27.48051 }
        };

        /// <summary>
        /// 6 rows written without inner spaces, spanning 53.94950–53.96425 by 27.64545–27.66931.
        /// </summary>
        static double[,] Novaya_Borovaya = new double[,]
        {
            {53.94950, 27.65927},
            {53.96420, 27.64545},
            {53.96425, 27.65935},
            {53.95844, 27.66416},
            {53.95253, 27.66931},
            {53.94950, 27.65927}
        };

        /// <summary>
        /// 6 rows spanning 53.95037–53.97001 in the first column. Row 2 is written {53.97001
        /// ,27.553429}, with six decimals in the second value, and the double keeps that literal as
        /// written.
        /// </summary>
        static double[,] Novinki = new double[,]
        {
            { 53.95037, 27.53153 },
            { 53.95325, 27.55608},
            {53.97001 ,27.553429},
            { 53.96835, 27.52449 },
            { 53.95683, 27.52695 },
            { 53.95037, 27.53153 }
        };

        /// <summary>
        /// 11 rows closed on {53.91818, 27.55220}.
        /// </summary>
        static double[,] Orlovskaya = new double[,]
        {
            { 53.91818, 27.55220 },
            { 53.91666, 27.56379 },
            { 53.92627,  27.5716 },
            {  53.93228, 27.56594 },
            { 53.94092, 27.56568 },
            { 53.94148, 27.55186 },
            { 53.93794, 27.53289 },
            { 53.93506,  27.52843 },
            {  53.92753, 27.53392 },
            {  53.9196, 27.54448 },
            { 53.91818, 27.55220 }
        };

        /// <summary>
        /// 7 rows spanning 53.91031–53.91496 by 27.55982–27.56797.
        /// </summary>
        static double[,] Osmolovka = new double[,]
        {
            { 53.91190, 27.55982 },
            {  53.91496,  27.56235 },
            { 53.91422,  27.56519 },
            { 53.91314, 27.56797 },
            { 53.91031, 27.56428 },
            { 53.91111,  27.56222 },
            { 53.91190, 27.55982 }
        };

        /// <summary>
        /// 12 rows closed on {53.85344, 27.62646}.
        /// </summary>
        static double[,] Partizanskiy = new double[,]
        {
            { 53.85344, 27.62646 },
            {  53.862,  27.61830 },
            { 53.87255, 27.61071 },
            { 53.87662, 27.60439 },
            {  53.8789, 27.60954 },
            { 53.88472,  27.62053 },
            { 53.87986, 27.63581 },
            { 53.87666,  27.64545 },
            { 53.86963, 27.64699 },
            { 53.86209, 27.67257 },
            { 53.85783, 27.64459 },
            { 53.85344, 27.62646 }
        };

        /// <summary>
        /// 18 rows closed on {53.85821, 27.47401}.
        /// </summary>
        static double[,] Petrovschina = new double[,]
        {
            { 53.85821, 27.47401 },
            { 53.85763, 27.47762 },
            { 53.86224,  27.48285 },
            { 53.86393, 27.48547 },
            { 53.86221, 27.48826 },
            { 53.85968, 27.49105 },
            { 53.85796, 27.49251 },
            {  53.8575, 27.49521 },
            {  53.85811, 27.50405 },
            { 53.86295, 27.49865 },
            { 53.8694, 27.49401 },
            { 53.87218, 27.49058 },
            { 53.87216, 27.48607 },
            { 53.86902, 27.48556 },
            { 53.86702,  27.48423 },
            {  53.86537, 27.48247 },
            {  53.8621,27.47882 },
            { 53.85821, 27.47401 }
        };

        /// <summary>
        /// 11 rows closed on {53.90802, 27.47286}.
        /// </summary>
        static double[,] PrPushkina_Tivali = new double[,]
        {
            { 53.90802, 27.47286 },
            { 53.90954, 27.49483 },
            { 53.90994, 27.50058 },
            { 53.90347, 27.50341 },
            { 53.89826, 27.50753 },
            { 53.89472, 27.49758 },
            { 53.89376, 27.49449 },
            { 53.89351, 27.49062 },
            { 53.89371, 27.47466 },
            { 53.90150, 27.47329 },
            { 53.90802, 27.47286 }
        };

        /// <summary>
        /// 7 rows opening and closing on {53.93762, 27.47979}, the point it shares with Lebiazhy.
        /// </summary>
        static double[,] Raduzhnyi = new double[,]
        {
            { 53.93762, 27.47979 },
            { 53.94196, 27.48189 },
            { 53.94560, 27.48674 },
            { 53.94009,  27.49511 },
            { 53.93696, 27.49215 },
            { 53.93734, 27.48610 },
            { 53.93762, 27.47979 }
        };

        /// <summary>
        /// 25 rows closed on {53.90809, 27.47311}; the uneven column spacing in the source changes
        /// no value.
        /// </summary>
        static double[,] Rakovskoe_shosse = new double[,]
        {
            { 53.90809, 27.47311 },
            { 53.91066, 27.47271 },
            { 53.91338, 27.47238 },
            { 53.91583,  27.47209 },
            { 53.91895,  27.47168 },
            { 53.92078, 27.47245 },
            { 53.92313, 27.47472 },
            { 53.92423, 27.47605 },
            { 53.92416, 27.47788 },
            { 53.92381, 27.48114 },
            { 53.92363,  27.48313 },
            {  53.923,    27.49018 },
            { 53.9225,    27.49380 },
            { 53.92188,  27.49575 },
            { 53.92065,  27.49788 },
            { 53.91996, 27.49861 },
            { 53.91676, 27.50244 },
            {  53.91522,  27.50427 },
            { 53.91342,   27.50636 },
            {  53.91012,  27.50658 },
            {  53.9102,   27.50339 },
            {  53.90971,  27.49626 },
            { 53.90925,   27.48897 },
            {  53.90861,  27.48069 },
            { 53.90809,   27.47311 }
        };

        /// <summary>
        /// 16 rows. Row 0 is written {53.88068, 27.6792} and row 15 {53.88068, 27.67920}; both
        /// literals give the same double, so the outline is closed even though the text differs.
        /// </summary>
        static double[,] Severny_Poselok = new double[,]
        {
            { 53.88068,  27.6792 },
            { 53.87420,  27.68281 },
            { 53.87177,  27.68410 },
            { 53.86808,  27.68186 },
            { 53.86788,  27.67689 },
            { 53.86732,  27.67397 },
            {  53.86504,  27.66933 },
            {  53.86778, 27.65800 },
            {  53.87061, 27.64755 },
            {  53.87795, 27.64532 },
            {  53.87744,  27.65390 },
            {  53.87967, 27.65879 },
            {  53.88551, 27.66253 },
            {  53.88781, 27.66949 },
            {  53.88186, 27.67816 },
            {  53.88068,  27.67920 }
        };

        /// <summary>
        /// 14 rows with a trailing comma, closed on {53.94254, 27.56619}.
        /// </summary>
        static double[,] Selhozposelok = new double[,]
        {
            { 53.94254, 27.56619 },
            { 53.94774, 27.57606 },
            { 53.94774, 27.59452 },
            { 53.94739, 27.59803 },
            {53.94668,  27.60138 },
            {53.94461,  27.60001 },
            { 53.94294, 27.60524 },
            { 53.94052, 27.59932 },
            { 53.94107, 27.59683 },
            {53.9385,   27.59477 },
            {53.93779,  27.59743 },
            {53.93471,  27.59443 },
            {53.93572,  27.56765 },
            {53.94254,  27.56619 },
        };

        /// <summary>
        /// 13 rows closed on {53.84941, 27.59499}.
        /// </summary>
        static double[,] Serebrianka = new double[,]
        {
            { 53.84941, 27.59499 },
            { 53.86697, 27.57945 },
            { 53.86965, 27.58769 },
            { 53.87249, 27.58435 },
            { 53.87613, 27.59636 },
            { 53.87547, 27.60529 },
            { 53.86712, 27.61662 },
            { 53.86358, 27.61928 },
            { 53.85867, 27.62048 },
            { 53.85477, 27.62486 },
            { 53.84931, 27.60692 },
            { 53.84186, 27.60143 },
            { 53.84941, 27.59499 }
        };

        /// <summary>
        /// 10 rows. Row 4 {53.83332, 27.56281} ties row 10 of Chizhovka for the smallest
        /// first-column value in the data.
        /// </summary>
        static double[,] Serova = new double[,]
        {
            { 53.85560, 27.53860 },
            { 53.84528, 27.53543 },
            { 53.83884,  27.53302 },
            { 53.83469, 27.54015 },
            { 53.83332, 27.56281 },
            {53.8435,    27.55663 },
            { 53.84907, 27.55551 },
            {  53.85717, 27.55697 },
            { 53.85798, 27.54624 },
            {53.85560,  27.53860 }
        };

        /// <summary>
        /// 10 rows closed on {53.90403, 27.60849}; a separate array from Bolshaya_Slepianka,
        /// reached only through its own enum member.
        /// </summary>
        static double[,] Slepianka = new double[,]
        {
            {  53.90403, 27.60849 },
            {  53.89725, 27.61742 },
            {  53.90185, 27.63020 },
            {  53.90858, 27.64926 },
            { 53.91394,  27.63911 },
            { 53.91975,  27.64078 },
            { 53.92000, 27.63666 },
            {   53.91672,  27.63383 },
            {   53.9103,  27.61933 },
            {   53.90403,   27.60849 }
        };

        /// <summary>
        /// 9 rows closed on {53.92485, 27.67950}.
        /// </summary>
        static double[,] Stepianka = new double[,]
        {
            { 53.92485, 27.67950 },
            { 53.92642, 27.65779 },
            { 53.91464, 27.65710 },
            { 53.90857, 27.65916 },
            {53.90392,  27.66680 },
            {  53.90164,  27.67290 },
            {  53.90316, 27.68809 },
            {  53.91423, 27.68388 },
            {  53.92485, 27.67950 }
        };

        /// <summary>
        /// 11 rows closed on {53.89538, 27.41557}. Row 6's second value, 27.455138, has six
        /// decimals and is kept as written.
        /// </summary>
        static double[,] Suharevo = new double[,]
        {
            {  53.89538, 27.41557 },
            {  53.89599, 27.42303 },
            { 53.89558, 27.43436 },
            {  53.88992, 27.44629 },
            {  53.88288, 27.45934 },
            { 53.87489,  27.46603 },
            {  53.87175, 27.455138 },
            {  53.87099,  27.43024 },
            { 53.87869, 27.41874 },
            { 53.89265, 27.41256 },
            { 53.89538, 27.41557 }
        };

        /// <summary>
        /// 8 rows closed on {53.89312, 27.61065}.
        /// </summary>
        static double[,] Traktorozavodny_Poselok = new double[,]
        {
            { 53.89312, 27.61065 },
            { 53.89196, 27.59863 },
            {53.88341, 27.59940 },
            { 53.87739, 27.59812 },
            { 53.87694, 27.60576 },
            {53.87911, 27.60996 },
            { 53.88422,  27.62086 },
            { 53.89312, 27.61065 }
        };

        /// <summary>
        /// 9 rows closed on {53.90346, 27.50349}.
        /// </summary>
        static double[,] Tuchinka = new double[,]
        {
            {53.90346, 27.50349 },
            {53.90192, 27.50452 },
            {53.89916, 27.50667 },
            {53.89823, 27.50740 },
            {53.89949, 27.51127 },
            {53.90053, 27.51574 },
            {53.90584, 27.51239 },
            {53.90498, 27.50780 },
            {53.90346, 27.50349 }
        };

        /// <summary>
        /// 9 rows with a trailing comma. Row 4 {53.92886, 27.70228} holds the largest second-column
        /// value in the data.
        /// </summary>
        static double[,] Uruchie = new double[,]
        {
            { 53.94740, 27.66520 },
            { 53.94437,27.67078 },
            {53.92305, 27.68160 },
            {53.92406, 27.69636 },
            {53.92886, 27.70228 },
            {53.93985, 27.70220 },
            {53.95437, 27.68872 },
            {53.95089, 27.67561 },
            {53.94740, 27.66520 },
        };

        /// <summary>
        /// 24 rows closed on {53.90476, 27.53325}.
        /// </summary>
        static double[,] Centr = new double[,]
        {
            {53.90476, 27.53325 },
            {53.91098, 27.52657 },
            {53.91618, 27.52133 },
            {53.92038, 27.52966 },
            {53.91805, 27.55257 },
            { 53.91678, 27.56335 },
            {53.91623, 27.57154 },
            {53.91962, 27.57523 },
            {53.91608, 27.58210 },
            {53.91674, 27.58605 },
            {53.91098, 27.59549 },
            {53.90340, 27.58974 },
            {53.90173, 27.58339 },
            {53.89870, 27.57626 },
            { 53.89160, 27.58489 },
            {53.88712, 27.57429 },
            {53.88606, 27.56691 },
            {53.88955, 27.56030 },
            {53.88934, 27.54682 },
            {53.88550, 27.54262 },
            {53.88378, 27.53661 },
            {53.88793, 27.53249 },
            {53.89587, 27.53712 },
            {53.90476, 27.53325 }
        };

        /// <summary>
        /// 7 rows closed on {53.96704, 27.60209}.
        /// </summary>
        static double[,] Cna_Edkova = new double[,]
        {
            { 53.96704, 27.60209 },
            { 53.96148, 27.59771 },
            { 53.96507, 27.56810 },
            { 53.97088, 27.56790 },
            {53.97128, 27.58841 },
            { 53.96906, 27.59974 },
            { 53.96704, 27.60209 }
        };

        /// <summary>
        /// 12 rows closed on {53.83545, 27.59847}.
        /// </summary>
        static double[,] Chizhovka = new double[,]
        {
            { 53.83545, 27.59847 },
            { 53.83940, 27.59899 },
            { 53.84148, 27.61555 },
            { 53.85409, 27.63315 },
            { 53.85216, 27.64002 },
            { 53.84381, 27.65238 },
            { 53.84133, 27.66276 },
            { 53.83768, 27.65727 },
            { 53.83479, 27.64989 },
            { 53.83363, 27.63040 },
            { 53.83332, 27.60156 },
            { 53.83545, 27.59847 }
        };

        /// <summary>
        /// 13 rows closed on {53.87220, 27.56095}.
        /// </summary>
        static double[,] Chkalovskiy = new double[,]
        {
            {53.87220, 27.56095 },
            {53.87225, 27.54885 },
            {53.87286,  27.53941 },
            {53.87250,  27.53144 },
            {53.87430,  27.52616 },
            {53.88004,  27.53182 },
            {53.88376,  27.53629 },
            {53.88505, 27.54353 },
            {53.88586, 27.54986 },
            {53.88523,  27.5581  },
            {53.88540,  27.56292 },
            {53.87981, 27.56253 },
            {53.87220, 27.56095 }
        };

        /// <summary>
        /// 15 rows with a trailing comma, closing on {53.86471, 27.45341}. Row 1 is the point
        /// shared with Malinovka, and row 2's second value, 27.463321, keeps its six decimals.
        /// </summary>
        static double[,] Yugozapad = new double[,]
        {
            { 53.86471, 27.45341 },
            { 53.86255, 27.45729 },
            { 53.86018, 27.463321 },
            { 53.85768, 27.47367 },
            { 53.85990, 27.47646 },
            {53.86538, 27.48247 },
            {53.86426,  27.48524 },
            {53.86917,  27.49078 },
            {53.87180,  27.49112 },
            {53.87210,  27.48571 },
            {53.87187,  27.47610 },
            {53.87215,  27.47168 },
            {53.87405,  27.46619 },
            {53.87010,  27.45983 },
            {53.86471,  27.45341 },
        };
    }
}
