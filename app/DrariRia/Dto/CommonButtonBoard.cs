/*
 * Builds the descriptor for a button board schema containing the CategoryType enum and the
 * ButtonType message, and implements ButtonType. A ButtonType holds an integer index, a category,
 * a category name and a provision flag. The reflection class registers CategoryType as the file's
 * enum and ButtonType as its single message, which ButtonType.Descriptor reads at position 0.
 * ButtonType reads fields 1 to 4 from varint or length-delimited tags and writes only the fields
 * that differ from their defaults. Anything else goes into _unknownFields and is written back
 * unchanged.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace DrariRia.Dto {

  public static class CommonButtonBoardReflection {

    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once on first use; the empty dependency array means this schema imports no other
    /// descriptor.
    /// </summary>
    static CommonButtonBoardReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chljb21tb25fYnV0dG9uX2JvYXJkLnByb3RvEiJjb20uYzl0ZWMucHJvdG9z",
            "Y2hlbWEuYnV0dG9uLmJvYXJkIokBCgpCdXR0b25UeXBlEgoKAmlkGAEgASgF",
            "EkYKDGNhdGVnb3J5VHlwZRgCIAEoDjIwLmNvbS5jOXRlYy5wcm90b3NjaGVt",
            "YS5idXR0b24uYm9hcmQuQ2F0ZWdvcnlUeXBlEhQKDGNhdGVnb3J5TmFtZRgD",
            "IAEoCRIRCglwcm92aXNpb24YBCABKAgqiwEKDENhdGVnb3J5VHlwZRINCglT",
            "SE9VVERPV04QABIMCghSSU5HRE9XThABEgwKCERJQUxUT05FEAISDAoISU5U",
            "RVJDT00QAxINCglMQVJHRUhPT1QQBBIICgRHT1RPEAUSCQoFR1JPVVAQBhIM",
            "CghGVU5DVElPThAHEgcKA0MyQxAIEgcKA0NEVBAJQhGqAg5DOVByb3RvYnVm",
            "LkR0b2IGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] { typeof(global::DrariRia.Dto.CategoryType) }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.ButtonType), global::DrariRia.Dto.ButtonType.Parser, new[]{ "Id", "CategoryType", "CategoryName", "Provision" }, null, null, null)
          }));
    }
  }

  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class ButtonType : pb::IMessage<ButtonType> {
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// ボタンインデックス番号
    /// </summary>
    public const int IdFieldNumber = 1;
    private int id_;
    /// <summary>
    /// ボタンカテゴリー
    /// </summary>
    public const int CategoryTypeFieldNumber = 2;
    /// <summary>
    /// SHOUTDOWN is the value treated as unset throughout: it is not merged, hashed or written. A
    /// button explicitly set to SHOUTDOWN therefore serializes the same as one never set.
    /// </summary>
    private global::DrariRia.Dto.CategoryType categoryType_ = global::DrariRia.Dto.CategoryType.SHOUTDOWN;
    /// <summary>
    /// カテゴリー名
    /// </summary>
    public const int CategoryNameFieldNumber = 3;
    /// <summary>
    /// プロビジョンフラグ
    /// </summary>
    public const int ProvisionFieldNumber = 4;
    private bool provision_;

    /// <summary>
    /// Only non-default values in other overwrite this message; for example, other.Id == 0 keeps
    /// this.Id, while other.Id == 5 replaces it.
    /// </summary>
    public void MergeFrom(ButtonType other) {
      if (other == null) {
        return;
      }
      if (other.Id != 0) {
        Id = other.Id;
      }
      if (other.CategoryType != global::DrariRia.Dto.CategoryType.SHOUTDOWN) {
        CategoryType = other.CategoryType;
      }
      if (other.CategoryName.Length != 0) {
        CategoryName = other.CategoryName;
      }
      // Only true is copied, so merging can never turn a true Provision back to false.
      if (other.Provision != false) {
        Provision = other.Provision;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Id = input.ReadInt32();
            break;
          }
          case 16: {
            // The raw integer is cast to the enum without a range check, so a number outside
            // CategoryType's members is kept as that value rather than going to unknown fields.
            categoryType_ = (global::DrariRia.Dto.CategoryType) input.ReadEnum();
            break;
          }
          // Tag 26 is field 3, length-delimited (3 << 3 | 2).
          case 26: {
            CategoryName = input.ReadString();
            break;
          }
          // Tag 32 is field 4 as a varint (4 << 3 | 0).
          case 32: {
            Provision = input.ReadBool();
            break;
          }
        }
      }
    }

    private static readonly pb::MessageParser<ButtonType> _parser = new pb::MessageParser<ButtonType>(() => new ButtonType());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ButtonType> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::DrariRia.Dto.CommonButtonBoardReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ButtonType);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ButtonType other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Id != other.Id) return false;
      if (CategoryType != other.CategoryType) return false;
      if (CategoryName != other.CategoryName) return false;
      if (Provision != other.Provision) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Id != 0) hash ^= Id.GetHashCode();
      // Default-valued fields are skipped, so two equal messages always hash alike.
      if (CategoryType != global::DrariRia.Dto.CategoryType.SHOUTDOWN) hash ^= CategoryType.GetHashCode();
      if (CategoryName.Length != 0) hash ^= CategoryName.GetHashCode();
      if (Provision != false) hash ^= Provision.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Id != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(Id);
      }
      if (CategoryType != global::DrariRia.Dto.CategoryType.SHOUTDOWN) {
        output.WriteRawTag(16);
        // The enum is written as its integer value in varint form.
        output.WriteEnum((int) CategoryType);
      }
      if (CategoryName.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(CategoryName);
      }
      if (Provision != false) {
        output.WriteRawTag(32);
        output.WriteBool(Provision);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Id != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Id);
      }
      if (CategoryType != global::DrariRia.Dto.CategoryType.SHOUTDOWN) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CategoryType);
      }
      if (CategoryName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CategoryName);
      }
      if (Provision != false) {
        // One byte for tag 32 and one byte for the bool varint.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonType() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonType(ButtonType other) : this() {
      id_ = other.id_;
      categoryType_ = other.categoryType_;
      // Strings are immutable in C#, so sharing the reference gives the copy an independent name.
      categoryName_ = other.categoryName_;
      provision_ = other.provision_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonType Clone() {
      return new ButtonType(this);
    }

    /// <summary>
    /// Starts as an empty string, and the setter rejects null, so CategoryName.Length is always
    /// safe to read.
    /// </summary>
    private string categoryName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string CategoryName {
      get { return categoryName_; }
      set {
        categoryName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.CategoryType CategoryType {
      get { return categoryType_; }
      set {
        categoryType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Provision {
      get { return provision_; }
      set {
        provision_ = value;
      }
    }

  }

  #endregion

}
