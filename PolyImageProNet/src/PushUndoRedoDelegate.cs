/*
 * Declares an internal delegate type taking two uint values, arg and isUndoPush.
 */
namespace PolyImageProNet
{
    delegate void PushUndoRedoDelegate(uint arg, uint isUndoPush);
}
