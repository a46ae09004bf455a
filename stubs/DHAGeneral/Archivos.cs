// Replacement for the DHAGeneral library (not served by any registry): the POS's relative files of
// fixed-length records, and file copies, with only the members SPOOL2G uses.
using System;
using System.IO;
using System.Text;

namespace DHAGeneral.Archivos
{
    /// <summary>
    /// Relative file of fixed-length records without separators, code page 437 text. Record n
    /// starts at byte (n - 1) x largo.
    /// </summary>
    public class ArchivoRelativoRW : IDisposable
    {
        private static readonly Encoding Codificacion = Encoding.GetEncoding(437);
        private readonly String _ruta;
        private readonly Int32 _largoRegistro;
        private readonly Char[] _registro;
        private FileStream _archivo;
        private Int32 _registroNumero = 1;

        public ArchivoRelativoRW(String carpeta, String nombre, Int32 largoRegistro)
        {
            _ruta = Path.Combine(carpeta, nombre);
            _largoRegistro = largoRegistro;
            _registro = new String(' ', largoRegistro).ToCharArray();
        }

        public virtual void AbrirArchivo()
        {
            _archivo = new FileStream(_ruta, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        public void setRegistroNumero(Int32 n)
        {
            _registroNumero = n;
        }

        /// <summary>
        /// Reads the positioned record and moves on to the next one. A record past the end reads
        /// as blanks.
        /// </summary>
        public void LeerRegistro()
        {
            Byte[] bytes = new Byte[_largoRegistro];
            for (Int32 i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (Byte)' ';
            }
            _archivo.Seek(Inicio(), SeekOrigin.Begin);
            Int32 leidos = 0, n;
            while (leidos < bytes.Length && (n = _archivo.Read(bytes, leidos, bytes.Length - leidos)) > 0)
            {
                leidos += n;
            }
            Codificacion.GetChars(bytes, 0, bytes.Length, _registro, 0);
            _registroNumero++;
        }

        /// <summary>
        /// Writes the record buffer at the positioned record; records skipped past the end are
        /// filled with blanks.
        /// </summary>
        public void GrabarRegistro()
        {
            if (_archivo.Length < Inicio())
            {
                _archivo.Seek(0, SeekOrigin.End);
                Byte[] blancos = Codificacion.GetBytes(new String(' ', (Int32)(Inicio() - _archivo.Length)));
                _archivo.Write(blancos, 0, blancos.Length);
            }
            _archivo.Seek(Inicio(), SeekOrigin.Begin);
            Byte[] bytes = Codificacion.GetBytes(_registro);
            _archivo.Write(bytes, 0, bytes.Length);
            _archivo.Flush();
        }

        public void CerrarArchivo()
        {
            if (_archivo != null)
            {
                _archivo.Dispose();
                _archivo = null;
            }
        }

        public void Dispose()
        {
            CerrarArchivo();
        }

        protected String Campo(Int32 inicio, Int32 largo)
        {
            return new String(_registro, inicio, largo);
        }

        /// <summary>
        /// Right-aligned with leading zeros, e.g. 15 in 8 gives "00000015".
        /// </summary>
        protected void setCampo(Int32 valor, Int32 inicio, Int32 largo)
        {
            setCampo(valor.ToString(new String('0', largo)), inicio, largo);
        }

        /// <summary>
        /// Padded with blanks or cut to the field's length.
        /// </summary>
        protected void setCampo(String valor, Int32 inicio, Int32 largo)
        {
            valor = (valor ?? String.Empty).PadRight(largo).Substring(0, largo);
            valor.CopyTo(0, _registro, inicio, largo);
        }

        private Int64 Inicio()
        {
            return (Int64)(_registroNumero - 1) * _largoRegistro;
        }
    }

    public static class ManejoArchivos
    {
        public static void CopiarArchivo(String origen, String destino, Boolean sobrescribir)
        {
            File.Copy(origen, destino, sobrescribir);
        }

        /// <summary>
        /// Copies the file into the folder under the same name, overwriting.
        /// </summary>
        public static void CopiarArchivoACarpeta(String archivo, String carpeta)
        {
            File.Copy(archivo, Path.Combine(carpeta, Path.GetFileName(archivo)), true);
        }
    }
}
