/*
 * Declares the callback and platform-service interfaces and the enums that the pages share,
 * including nested namespaces for the Clessidra and Ruota screens. The interfaces only fix method
 * shapes, such as sound file names, font names per platform, text and colors, dice count and
 * colors, and touch coordinates, and the enums list the fixed choices passed between pages.
 * Nothing here holds state or runs code.
 */
using System.Collections.Generic;

namespace caltarix.Pages
{
    public interface VolumeChangedDelegate
    {
        void VolumeChanged();
    }
    public interface IBuzz
    {
        void SetSound(string filename);
    }
    public interface IMessaggioFont
    {
        void SetFont(string ios, string android);
    }
    public interface IMessaggio
    {
        void SetTesto(string t);
        void SetColore(Xamarin.Forms.Color c);
        void SetColoreSfondo(Xamarin.Forms.Color c);
        void SetShake(bool value);
    }
    public interface IDado
    {
        void End(int Number);
    }
    public interface IDadi
    {
        void SetNumeroDadi(int n);
        void SetColoreDadi(Xamarin.Forms.Color c);
        void SetColoreDadiSfondo(Xamarin.Forms.Color c);
    }
    public interface IRighello
    {
        /// <summary>
        /// Each touch callback receives a position as two doubles; TouchesMoved and TouchesEnded
        /// take the same coordinate pair as TouchesBegan.
        /// </summary>
        void TouchesBegan(double x, double y);
        void TouchesMoved(double x, double y);
        void TouchesEnded(double x, double y);
    }
    /// <summary>
    /// Nessuna is the first member, so an unassigned ModalitaRighello field has this value (0).
    /// </summary>
    public enum ModalitaRighello
    {
        Nessuna,
        Singola,
        Doppia
    }
    /// <summary>
    /// Begin is the first member and therefore the default value of an unassigned TouchState.
    /// </summary>
    public enum TouchState
    {
        Begin,
        Moving
    }
    public enum PageOrientation
    {
        Horizontal,
        Vertical
    }
    /// <summary>
    /// Inside caltarix.Pages.Gioca.Clessidra the name Sezione binds to the nested two-value enum,
    /// not this one, so code there must fully qualify this enum to use it.
    /// </summary>
    public enum Sezione
    {
        Dado,
        Buzz,
        Comincia,
        Centimetro,
        Messaggio,
        Gioca,
        Home,
        Fan,
        Guarda,
        Playlist,
        Privacy,
        Termini,
        Gallery,
        Ruota,
        RuotaSettings,
        RuotaCrea,
        Clessidra1,
        Clessidra2,
        Battito,
        BattitoSettings,
        Sino
    }
    public enum CominciaDirection
    {
        CW,
        CCW
    }
    public interface GalleryDelegate
    {
        /// <summary>
        /// Receives a WPImage, the same type that NetworkManager.WpFanartAsync returns in lists.
        /// </summary>
        void Select(WPImage ImageFile);
    }
    namespace Gioca
    {
        namespace Clessidra
        {
            public interface IClessidra
            {
                void SetSound(string filename);
                void SetColor(caltarix.Data.ClessidraColore color);
                /// <summary>
                /// The duration is given in whole seconds as a long.
                /// </summary>
                void SetDuration(long seconds);
            }
            /// <summary>
            /// Shadows the outer caltarix.Pages.Sezione for code inside this namespace, even though
            /// both contain members named Clessidra1 and Clessidra2.
            /// </summary>
            public enum Sezione
            {
                Clessidra1,
                Clessidra2
            }
        }
        namespace Ruota
        {
            public interface RuotaDelegate
            {
                void ReloadRuota(List<caltarix.Data.RuotaItem> items);
                void SelectRuota(int index);
            }
        }
    }
}
