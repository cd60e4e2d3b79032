/*
 * Wraps a native IPTC metadata record identified by a uint handle and exposes each field as a
 * property or method that forwards to a paired native get or put call. Single-valued getters turn
 * a zero native result into NoIPTCDataException. Repeated fields expose a _Count property plus
 * index-based get and set overloads, and setters discard the native result. The handle is either
 * created fresh or adopted from the caller, and in both cases Dispose or the finalizer destroys it
 * and resets it to 0.
 */
using System;
using System.Windows.Forms;

namespace PolyImageProNet
{
    public class IPTC_ObjectInfo : System.IDisposable
    {
        /// <summary>
        /// Native record handle passed to every native call. Dispose sets it to 0.
        /// </summary>
        private uint m_I = 0;

        public IPTC_ObjectInfo()
        {
            // Asks the native library for a new record, which this object then owns.
            m_I = PolyImageProDLL.cNewIPTC();
        }

        public IPTC_ObjectInfo(uint I)
        {
            // Adopts an existing handle, and Dispose will destroy it. The caller therefore must
            // not destroy that handle separately or keep using it after this object is disposed.
            m_I = I;
        }

        ~IPTC_ObjectInfo()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs for both Dispose and the finalizer. The zero check and the reset mean the native
        /// record is released once, however many times Dispose is called.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_I != 0)
            {
                PolyImageProDLL.cDestroyIPTC(m_I);
                m_I = 0;
            }
        }

        public uint handle
        {
            get
            {
                return m_I;
            }
        }

        /// <summary>
        /// Set-only. The flag goes through BoolConverter.convertBool before the native call, and
        /// there is no getter to read it back.
        /// </summary>
        public bool writeLongTIFF
        {
            set
            {
                PolyImageProDLL.cIPTC_PutWriteLongTIFF(m_I, BoolConverter.convertBool(value));
            }
        }

        /// <summary>
        /// The getter relies on the out string only when the native call returns nonzero. Otherwise
        /// it throws NoIPTCDataException instead of returning a value, so an absent field shows up
        /// as an exception, not as null.
        /// </summary>
        public string ObjectType
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetObjectType(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                // The native return value is ignored, so a rejected write produces no error here.
                PolyImageProDLL.cIPTC_PutObjectType(m_I, value);
            }
        }

        /// <summary>
        /// Same get and put contract as ObjectType. Code reading an optional field like this one
        /// must catch NoIPTCDataException to handle an absent value.
        /// </summary>
        public string ObjectName
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetObjectName(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutObjectName(m_I, value);
            }
        }

        /// <summary>
        /// The value travels as a plain string in both directions, and this wrapper applies no
        /// format rules to it.
        /// </summary>
        public string EditStatus
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetEditStatus(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutEditStatus(m_I, value);
            }
        }

        /// <summary>
        /// Because the getter throws on a zero native result, reading every field of a record
        /// without a catch stops at the first absent one.
        /// </summary>
        public string EditorialUpdate
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetEditorialUpdate(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutEditorialUpdate(m_I, value);
            }
        }

        /// <summary>
        /// Exposed as a string rather than a number, so callers assign and compare text, and no
        /// range check happens in this wrapper.
        /// </summary>
        public string Urgency
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetUrgency(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutUrgency(m_I, value);
            }
        }

        /// <summary>
        /// Single-valued, unlike SupplementalCategory, which is a repeated field with its own count
        /// and index methods.
        /// </summary>
        public string Category
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetCategory(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutCategory(m_I, value);
            }
        }

        /// <summary>
        /// The getter throws NoIPTCDataException on a zero native result, and the setter forwards
        /// the string unchanged.
        /// </summary>
        public string FixtureIdentifier
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetFixtureIdentifier(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutFixtureIdentifier(m_I, value);
            }
        }

        /// <summary>
        /// Dates here are unparsed strings with no DateTime conversion, so this wrapper does not
        /// check their format.
        /// </summary>
        public string ReleaseDate
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetReleaseDate(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutReleaseDate(m_I, value);
            }
        }

        /// <summary>
        /// Kept apart from ReleaseDate. Each has its own native get and put pair, so setting one
        /// does not touch the other here.
        /// </summary>
        public string ReleaseTime
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetReleaseTime(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutReleaseTime(m_I, value);
            }
        }

        /// <summary>
        /// Like ReleaseDate, an unparsed string passed through as is.
        /// </summary>
        public string ExpirationDate
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetExpirationDate(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutExpirationDate(m_I, value);
            }
        }

        /// <summary>
        /// Reached through native calls separate from ExpirationDate, so the two values must be set
        /// and read individually.
        /// </summary>
        public string ExpirationTime
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetExpirationTime(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutExpirationTime(m_I, value);
            }
        }

        public string SpecialInstructions
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetSpecialInstructions(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutSpecialInstructions(m_I, value);
            }
        }

        /// <summary>
        /// An absent value throws on read, while writing forwards the string with no check of the
        /// native result.
        /// </summary>
        public string ActionAdvised
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetActionAdvised(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutActionAdvised(m_I, value);
            }
        }

        /// <summary>
        /// Date strings are passed through unchanged, as with the other date fields.
        /// </summary>
        public string DateCreated
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetDateCreated(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutDateCreated(m_I, value);
            }
        }

        /// <summary>
        /// Read and written separately from DateCreated, through its own native pair.
        /// </summary>
        public string TimeCreated
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetTimeCreated(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutTimeCreated(m_I, value);
            }
        }

        /// <summary>
        /// Another unparsed date string, kept apart from DateCreated by its own native calls.
        /// </summary>
        public string DigitalCreationDate
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetDigitalCreationDate(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutDigitalCreationDate(m_I, value);
            }
        }

        /// <summary>
        /// Paired with DigitalCreationDate only by name. Each goes through its own native call.
        /// </summary>
        public string DigitalCreationTime
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetDigitalCreationTime(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutDigitalCreationTime(m_I, value);
            }
        }

        /// <summary>
        /// Plain string field. A zero native result on read throws NoIPTCDataException.
        /// </summary>
        public string OriginatingProgram
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetOriginatingProgram(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutOriginatingProgram(m_I, value);
            }
        }

        /// <summary>
        /// Read independently of OriginatingProgram, so it can throw even when that field is
        /// present.
        /// </summary>
        public string ProgramVersion
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetProgramVersion(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutProgramVersion(m_I, value);
            }
        }

        public string ObjectCycle
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetObjectCycle(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutObjectCycle(m_I, value);
            }
        }

        /// <summary>
        /// Location fields such as this one, SubLocation and Province_State are separate
        /// single-valued strings, each with its own native pair.
        /// </summary>
        public string City
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetCity(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutCity(m_I, value);
            }
        }

        public string SubLocation
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetSubLocation(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutSubLocation(m_I, value);
            }
        }

        public string Province_State
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetProvince_State(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutProvince_State(m_I, value);
            }
        }

        /// <summary>
        /// Single-valued code field, distinct from the repeated LocationCode entries read through
        /// LocationCode_Count.
        /// </summary>
        public string Country_Primary_LocationCode
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetCountry_Primary_LocationCode(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutCountry_Primary_LocationCode(m_I, value);
            }
        }

        /// <summary>
        /// Single-valued name field, distinct from the repeated LocationName entries.
        /// </summary>
        public string Country_Primary_LocationName
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetCountry_Primary_LocationName(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutCountry_Primary_LocationName(m_I, value);
            }
        }

        public string OriginalTransmissionReference
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetOriginalTransmissionReference(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutOriginalTransmissionReference(m_I, value);
            }
        }

        /// <summary>
        /// The getter throws on a zero native result, so test for presence with a try/catch rather
        /// than a null check.
        /// </summary>
        public string Headline
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetHeadline(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutHeadline(m_I, value);
            }
        }

        public string Credit
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetCredit(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutCredit(m_I, value);
            }
        }

        public string Source
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetSource(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutSource(m_I, value);
            }
        }

        /// <summary>
        /// The setter ignores the native return value, so a failed write leaves the old value in
        /// place without any notice here.
        /// </summary>
        public string CopyrightNotice
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetCopyrightNotice(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutCopyrightNotice(m_I, value);
            }
        }

        /// <summary>
        /// Passed through unchanged in both directions as one string.
        /// </summary>
        public string Caption_Abstract
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetCaption_Abstract(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutCaption_Abstract(m_I, value);
            }
        }

        public string Writer_Editor
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetWriter_Editor(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutWriter_Editor(m_I, value);
            }
        }

        /// <summary>
        /// A failed native query returns 0 instead of throwing. A count of 0 can therefore mean
        /// either no entries or a failed read.
        /// </summary>
        public short Writer_Editor2_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetWriter_Editor2_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        /// <summary>
        /// Pattern shared by every indexed getter: the item at index is returned, or
        /// NoIPTCDataException is thrown when the native call reports failure.
        /// </summary>
        public string Writer_Editor2(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetWriter_Editor2(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        /// <summary>
        /// Overload chosen by argument count: two arguments write, one reads. The native return is
        /// discarded, so a rejected write is not reported.
        /// </summary>
        public void Writer_Editor2(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutWriter_Editor2(m_I, index, v);
        }


        public string ImageType
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetImageType(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutImageType(m_I, value);
            }
        }

        public string ImageOrientation
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetImageOrientation(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutImageOrientation(m_I, value);
            }
        }

        public string LanguageIdentifier
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetLanguageIdentifier(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutLanguageIdentifier(m_I, value);
            }
        }

        public string History
        {
            get
            {
                string retVal;
                if (0 != PolyImageProDLL.cIPTC_GetHistory(m_I, out retVal))
                {
                    return retVal;
                }
                else
                {
                    throw new NoIPTCDataException();
                }
            }
            set
            {
                PolyImageProDLL.cIPTC_PutHistory(m_I, value);
            }
        }

        /// <summary>
        /// Use this count with ObjectAttribute(index) to read the repeated field. The indexed
        /// getter still throws if the native side rejects an index.
        /// </summary>
        public short ObjectAttribute_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetObjectAttribute_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string ObjectAttribute(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetObjectAttribute(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        /// <summary>
        /// Writes through the same handle as the other members, and a failed write goes unreported
        /// because the native result is dropped.
        /// </summary>
        public void ObjectAttribute(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutObjectAttribute(m_I, index, v);
        }


        /// <summary>
        /// Like the other _Count properties, this returns 0 on a failed native query rather than
        /// throwing.
        /// </summary>
        public short SubjectReference_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetSubjectReference_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string SubjectReference(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetSubjectReference(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void SubjectReference(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutSubjectReference(m_I, index, v);
        }


        public short SupplementalCategory_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetSupplementalCategory_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string SupplementalCategory(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetSupplementalCategory(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void SupplementalCategory(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutSupplementalCategory(m_I, index, v);
        }


        /// <summary>
        /// Reading all keywords takes this count plus one native call per Keyword(index), each of
        /// which can throw on its own.
        /// </summary>
        public short Keyword_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetKeyword_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string Keyword(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetKeyword(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        /// <summary>
        /// Setter overload. Whatever the native call returns is ignored.
        /// </summary>
        public void Keyword(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutKeyword(m_I, index, v);
        }


        public short LocationCode_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetLocationCode_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string LocationCode(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetLocationCode(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void LocationCode(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutLocationCode(m_I, index, v);
        }


        public short LocationName_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetLocationName_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string LocationName(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetLocationName(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void LocationName(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutLocationName(m_I, index, v);
        }


        /// <summary>
        /// Returns 0 when the native query fails, so loops driven by it simply run no iterations.
        /// </summary>
        public short ReferenceService_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetReferenceService_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string ReferenceService(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetReferenceService(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void ReferenceService(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutReferenceService(m_I, index, v);
        }


        public short ReferenceDate_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetReferenceDate_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string ReferenceDate(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetReferenceDate(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void ReferenceDate(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutReferenceDate(m_I, index, v);
        }


        public short ReferenceNumber_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetReferenceNumber_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string ReferenceNumber(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetReferenceNumber(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void ReferenceNumber(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutReferenceNumber(m_I, index, v);
        }


        /// <summary>
        /// Count of ByLine entries. Returns 0 on a failed native query instead of throwing.
        /// </summary>
        public short ByLine_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetByLine_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string ByLine(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetByLine(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void ByLine(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutByLine(m_I, index, v);
        }


        public short ByLineTitle_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetByLineTitle_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string ByLineTitle(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetByLineTitle(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void ByLineTitle(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutByLineTitle(m_I, index, v);
        }


        public short Contact_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetContact_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        public string Contact(short index)
        {
            string retVal;
            if (0 != PolyImageProDLL.cIPTC_GetContact(m_I, index, out retVal))
            {
                return retVal;
            }
            else
            {
                throw new NoIPTCDataException();
            }
        }
        public void Contact(short index, string v)
        {
            PolyImageProDLL.cIPTC_PutContact(m_I, index, v);
        }


        /// <summary>
        /// Counts extended records. As with the other counts, a failed query reads as 0.
        /// </summary>
        public short ExtendedRecord_Count
        {
            get
            {
                short retVal;
                if (0 != PolyImageProDLL.cIPTC_GetExtendedRecord_Count(m_I, out retVal))
                {
                    return retVal;
                }
                else { return 0; }
            }
        }

        /// <summary>
        /// Returns both the record number and the text through out parameters. On a zero native
        /// result it throws, so the caller never sees the out values in that case.
        /// </summary>
        public void ExtendedRecord(short index, out short recordNumber, out string v)
        {
            if (0 == PolyImageProDLL.cIPTC_GetExtendedRecord(m_I, index, out recordNumber, out v))
            {
                throw new NoIPTCDataException();
            }
        }
        /// <summary>
        /// Keyed by recordNumber, not by position. The getter takes an index, while this setter
        /// names the record number directly, so the two are not symmetric.
        /// </summary>
        public void ExtendedRecord(short recordNumber, string v)
        {
            PolyImageProDLL.cIPTC_PutExtendedRecord(m_I, recordNumber, v);
        }

        /// <summary>
        /// Returns true on a nonzero native result. nameSeparator and itemSeparator are handed to
        /// the native call unchanged, and asString holds whatever that call writes.
        /// </summary>
        public bool getAsString(string nameSeparator, string itemSeparator, out string asString)
        {
            return (0 != PolyImageProDLL.cIPTC_GetAsString(m_I, nameSeparator, itemSeparator, out asString));
        }
    }
}
