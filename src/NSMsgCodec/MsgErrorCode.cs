/*
 * Numbers the result codes passed between service and clients, grouped in blocks of ten within
 * hundreds. Codes 0 and 1 are plain success and failure, followed by the ranges 2 to 20, 100 to
 * 139, 200 to 239, 300 to 339 and 400 to 439. Because the enum is int-backed, any status integer
 * can be cast to it; a value in a gap, such as 50, still casts but prints as the number instead of
 * a name.
 */
namespace NSMsgCodec
{
    public enum MsgErrorCode
    {
        /// <summary>
        /// Successful and Unsuccessful share their values with SigPadErrorCode, so a pad result can
        /// be cast directly; for example, SigPadErrorCode.Unsuccessful (1) becomes
        /// MsgErrorCode.Unsuccessful.
        /// </summary>
        Successful = 0,
        Unsuccessful = 1,

        Enum2 = 2,
        Enum3 = 3,
        Enum4 = 4,
        Enum5 = 5,
        Enum6 = 6,
        Enum7 = 7,
        Enum8 = 8,
        Enum9 = 9,
        Enum10 = 10,

        Enum11 = 11,
        Enum12 = 12,
        Enum13 = 13,
        Enum14 = 14,
        Enum15 = 15,
        Enum16 = 16,
        Enum17 = 17,
        Enum18 = 18,
        Enum19 = 19,
        Enum20 = 20,

        /// <summary>
        /// Each block starts at a hundred, so the hundreds digit picks the group; for example, 215
        /// falls in the 200 group, which runs from 200 to 239.
        /// </summary>
        Enum100 = 100,
        Enum101 = 101,
        Enum102 = 102,
        Enum103 = 103,
        Enum104 = 104,
        Enum105 = 105,
        Enum106 = 106,
        Enum107 = 107,
        Enum108 = 108,
        Enum109 = 109,

        Enum110 = 110,
        Enum111 = 111,
        Enum112 = 112,
        Enum113 = 113,
        Enum114 = 114,
        Enum115 = 115,
        Enum116 = 116,
        Enum117 = 117,
        Enum118 = 118,
        Enum119 = 119,

        Enum200 = 200,
        Enum201 = 201,
        Enum202 = 202,
        Enum203 = 203,
        Enum204 = 204,
        Enum205 = 205,
        Enum206 = 206,
        Enum207 = 207,
        Enum208 = 208,
        Enum209 = 209,

        Enum210 = 210,
        Enum211 = 211,
        Enum212 = 212,
        Enum213 = 213,
        Enum214 = 214,
        Enum215 = 215,
        Enum216 = 216,
        Enum217 = 217,
        Enum218 = 218,
        Enum219 = 219,

        Enum220 = 220,
        Enum221 = 221,
        Enum222 = 222,
        Enum223 = 223,
        Enum224 = 224,
        Enum225 = 225,
        Enum226 = 226,
        Enum227 = 227,
        Enum228 = 228,
        Enum229 = 229,

        Enum230 = 230,
        Enum231 = 231,
        Enum232 = 232,
        Enum233 = 233,
        Enum234 = 234,
        Enum235 = 235,
        Enum236 = 236,
        Enum237 = 237,
        Enum238 = 238,
        Enum239 = 239,

        Enum300 = 300,
        Enum301 = 301,
        Enum302 = 302,
        Enum303 = 303,
        Enum304 = 304,
        Enum305 = 305,
        Enum306 = 306,
        Enum307 = 307,
        Enum308 = 308,
        Enum309 = 309,

        Enum310 = 310,
        Enum311 = 311,
        Enum312 = 312,
        Enum313 = 313,
        Enum314 = 314,
        Enum315 = 315,
        Enum316 = 316,
        Enum317 = 317,
        Enum318 = 318,
        Enum319 = 319,

        Enum320 = 320,
        Enum321 = 321,
        Enum322 = 322,
        Enum323 = 323,
        Enum324 = 324,
        Enum325 = 325,
        Enum326 = 326,
        Enum327 = 327,
        Enum328 = 328,
        Enum329 = 329,

        Enum330 = 330,
        Enum331 = 331,
        Enum332 = 332,
        Enum333 = 333,
        Enum334 = 334,
        Enum335 = 335,
        Enum336 = 336,
        Enum337 = 337,
        Enum338 = 338,
        Enum339 = 339,

        /// <summary>
        /// The 400 block lines up with the pad's JPEG write codes: casting
        /// SigPadErrorCode.WriteJPEGFileExists (401) yields WriteJPEGFileExists.
        /// </summary>
        WriteJPEGFileFailed = 400,
        WriteJPEGFileExists = 401,
        Enum402 = 402,
        Enum403 = 403,
        Enum404 = 404,
        Enum405 = 405,
        Enum406 = 406,
        Enum407 = 407,
        Enum408 = 408,
        Enum409 = 409,

        Enum410 = 410,
        Enum411 = 411,
        Enum412 = 412,
        Enum413 = 413,
        Enum414 = 414,
        Enum415 = 415,
        Enum416 = 416,
        Enum417 = 417,
        Enum418 = 418,
        Enum419 = 419,

        Enum420 = 420,
        Enum421 = 421,
        Enum422 = 422,
        Enum423 = 423,
        Enum424 = 424,
        Enum425 = 425,
        Enum426 = 426,
        Enum427 = 427,
        Enum428 = 428,
        Enum429 = 429,

        Enum430 = 430,
        Enum431 = 431,
        Enum432 = 432,
        Enum433 = 433,
        Enum434 = 434,
        Enum435 = 435,
        Enum436 = 436,
        Enum437 = 437,
        Enum438 = 438,
        Enum439 = 439,
    }
}
